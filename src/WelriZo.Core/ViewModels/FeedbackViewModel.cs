/*
 * Three view models that send or load data through the resolved web service: feedback, flags on a
 * product or brand, and a news list loader. The send methods wrap the call in IsBusy, report
 * success and failure through the toast service rather than throwing, and clear IsBusy in finally.
 * Setters rerun Validate, where each check's condition is true when input is missing.
 */
using System;
using System.Threading.Tasks;
using WelriZo.Core.Data;

namespace WelriZo.Core.ViewModels
{
    public class FeedbackViewModel : ViewModelBase
    {
        private string _subject, _message;

        private readonly IWebService _service = ServiceContainer.Resolve<IWebService>();

        public string Subject { get { return _subject; } set { _subject = value; Validate(); } }
        public string Message { get { return _message; } set { _message = value; Validate(); } }

        public async Task SendFeedback()
        {
            IsBusy = true;
            try
            {
                await _service.SendFeedback(Subject, Message);
                ServiceContainer.Resolve<IToastService>().ShowToast("Thank you for your feedback!");
                // Clear runs only after a successful send, so on failure the entered text is kept.
                // It resets the fields without calling Validate.
                Clear();
            }
            catch (Exception x)
            {
                ServiceContainer.Resolve<IToastService>().ShowToast(x.Message);
            }
            finally
            {
                IsBusy = false;
            }
        }

        protected override void Validate()
        {
            ValidProperty(() => string.IsNullOrEmpty(_subject), "Subject is blank.");
            ValidProperty(() => string.IsNullOrEmpty(_message), "Message is blank.");
            base.Validate();
        }

        public override void Clear()
        {
            _subject = _message = null;
        }
    }

    public class FlagViewModel : ViewModelBase
    {
        private string _message;
        private int? _productId, _brandId;

        private readonly IWebService _service = ServiceContainer.Resolve<IWebService>();

        public int? ProductId { get { return _productId; } set { _productId = value; Validate(); } }
        public int? BrandId { get { return _brandId; } set { _brandId = value; Validate(); } }
        public string Message { get { return _message; } set { _message = value; Validate(); } }

        public async Task FlagProduct()
        {
            IsBusy = true;
            try
            {
                // Value throws when ProductId is null; that exception lands in the catch below and
                // its message is toasted.
                await _service.FlagProduct(ProductId.Value, Message);
                ServiceContainer.Resolve<IToastService>().ShowToast("Submitted for review.");
            }
            catch (Exception x)
            {
                ServiceContainer.Resolve<IToastService>().ShowToast(x.Message);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task FlagBrand()
        {
            IsBusy = true;
            try
            {
                // The thank-you text differs from FlagProduct's. A null BrandId likewise ends in a
                // toast of the exception message.
                await _service.FlagBrand(BrandId.Value, Message);
                ServiceContainer.Resolve<IToastService>().ShowToast("Thank you for your comments.");
            }
            catch (Exception x)
            {
                ServiceContainer.Resolve<IToastService>().ShowToast(x.Message);
            }
            finally
            {
                IsBusy = false;
            }
        }

        protected override void Validate()
        {
            // Fails only when neither id is set, so a product or a brand alone satisfies it.
            ValidProperty(() => !_productId.HasValue && !_brandId.HasValue, "No flaggable item selected.");
            ValidProperty(() => string.IsNullOrEmpty(_message), "Message is blank.");
            base.Validate();
        }
    }

    public class NewsViewModel : ViewModelBase
    {
        private readonly IWebService _service = ServiceContainer.Resolve<IWebService>();

        public NewsPost[] News { get; private set; }

        public async Task LoadNews()
        {
            // Unlike the send methods, errors here are not caught and reach the caller; News keeps
            // its previous value on failure.
            IsBusy = true;
            try
            {
                News = await _service.GetNews();
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
