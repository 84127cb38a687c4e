/*
 * Stores app settings in the standard NSUserDefaults. The counter and tutorial flags map straight
 * to keys, while the user is kept as an XML string through an XmlSerializer built once in the
 * constructor. Setters only write to the defaults, and Save forces the pending writes to disk.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using MonoTouch.Foundation;
using WelriZo.Core;
using WelriZo.Core.Data;
using MonoTouch.UIKit;

namespace WelriZo.iOS
{
    public class AppleSettings : ISettings
    {
        /// <summary>
        /// Built once and reused by both accessors of User.
        /// </summary>
        readonly XmlSerializer _userSerializer;

        public AppleSettings()
        {
            _userSerializer = new XmlSerializer(typeof(User));
        }

        public int TimesOpened
        {
            get { return NSUserDefaults.StandardUserDefaults.IntForKey("TimesOpened"); }
            set { NSUserDefaults.StandardUserDefaults.SetInt(value, "TimesOpened"); }
        }

        public User User
        {
            get
            {
                // A cleared user is stored as an empty string, so both a missing key and a cleared
                // key read back as null.
                var str = NSUserDefaults.StandardUserDefaults.StringForKey("User");
                if (string.IsNullOrEmpty(str))
                    return null;

                try
                {
                    using (var reader = new StringReader(str))
                    {
                        return _userSerializer.Deserialize(reader) as User;
                    }
                }
                catch(Exception ex)
                {
                    // Unreadable XML is logged and treated as no user, rather than thrown to the
                    // caller.
                    Logger.Log("Error loading user", ex);
                    return null;
                }
            }
            set
            {
                // Clearing writes an empty string instead of removing the key, and the getter maps
                // that back to null.
                if (value == null)
                {
                    NSUserDefaults.StandardUserDefaults.SetString(string.Empty, "User");
                    return;
                }

                var sb = new StringBuilder();
                try
                {
                    using (var writer = new StringWriter(sb))
                    {
                        _userSerializer.Serialize(writer, value);
                    }

                    // Written only after serialization succeeds, so on failure the previously
                    // stored user stays in place.
                    NSUserDefaults.StandardUserDefaults.SetString(sb.ToString(), "User");
                }
                catch(Exception ex)
                {
                    Logger.Log("Error saving user", ex);
                }
            }
        }

        public bool Tutorial1
        {
            get { return NSUserDefaults.StandardUserDefaults.BoolForKey("Tutorial1"); }
            set { NSUserDefaults.StandardUserDefaults.SetBool(value, "Tutorial1"); }
        }

        public bool Tutorial2
        {
            get { return NSUserDefaults.StandardUserDefaults.BoolForKey("Tutorial2"); }
            set { NSUserDefaults.StandardUserDefaults.SetBool(value, "Tutorial2"); }
        }

        public bool Tutorial3
        {
            get { return NSUserDefaults.StandardUserDefaults.BoolForKey("Tutorial3"); }
            set { NSUserDefaults.StandardUserDefaults.SetBool(value, "Tutorial3"); }
        }

        public bool Tutorial4
        {
            get { return NSUserDefaults.StandardUserDefaults.BoolForKey("Tutorial4"); }
            set { NSUserDefaults.StandardUserDefaults.SetBool(value, "Tutorial4"); }
        }

        /// <summary>
        /// Flushes the setters' pending writes at once instead of waiting for the system to persist
        /// them.
        /// </summary>
        public void Save()
        {
            // Synchronize immediately!
            NSUserDefaults.StandardUserDefaults.Synchronize();
        }
    }
}
