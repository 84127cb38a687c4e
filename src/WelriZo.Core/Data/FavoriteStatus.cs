/*
 * Status enum with four values; None, listed first, is the default zero value.
 */
namespace WelriZo.Core.Data
{
    public enum FavoriteStatus
    {
        None,
        NotLoggedIn,
        FavAdded,
        FavRemoved
    }
}
