/*
 * Backs brand screens by loading one brand, the full brand list and that brand's products through
 * the resolved web service, and by gathering form input for creating a brand. Each form setter
 * stores its value and then reruns Validate, which adds the brand-name check before the base
 * checks. LoadProducts reads Brand.Id, so Brand must be set first, either by LoadBrand or
 * directly.
 */
using System;
using System.Threading.Tasks;
using WelriZo.Core.Data;

namespace WelriZo.Core.ViewModels
{
    public class BrandViewModel : ViewModelBase
    {
        private string _brandName, _phone, _website, _storeWebsite;
        private Availability _availability;

        private readonly IWebService _service = ServiceContainer.Resolve<IWebService>();

        public Brand Brand { get; set; }
        public Brand[] Brands { get; set; }
        public Product[] Products { get; private set; }

        public string BrandName { get { return _brandName; } set { _brandName = value; Validate(); } }
        public string Phone { get { return _phone; } set { _phone = value; Validate(); } }
        public string Website { get { return _website; } set { _website = value; Validate(); } }
        public string StoreWebsite { get { return _storeWebsite; } set { _storeWebsite = value; Validate(); } }
        public Availability Availability { get { return _availability; } set { _availability = value; Validate(); } }

        public byte[] Photo { get; set; }

        public async Task LoadBrand(int brandId)
        {
            IsBusy = true;
            // There is no catch here, so a service failure propagates to the caller, and finally
            // still clears IsBusy.
            try
            {
                Brand = await _service.GetBrand(brandId);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task LoadBrands()
        {
            Brands = await _service.GetBrands();
        }

        public async Task LoadProducts()
        {
            Products = await _service.GetProductsForBrand(Brand.Id);
        }

        public async Task<Brand> Add()
        {
            IsBusy = true;
            try
            {
                return await _service.AddBrand(new Brand { Name = BrandName, Phone = Phone, Website = Website, StoreWebsite = StoreWebsite, Availability = Availability, Photo = Photo });
            }
            catch (Exception x)
            {
                ServiceContainer.Resolve<IToastService>().ShowToast(x.Message);
            }
            finally
            {
                IsBusy = false;
            }
            return null;
        }

        public override void Clear()
        {
            // Writes the fields directly, skipping the setters, so Validate does not rerun; Photo
            // is left as it was.
            _brandName = _phone = _website = _storeWebsite = null;
            _availability = Availability.None;
        }

        protected override void Validate()
        {
            ValidProperty(() => string.IsNullOrEmpty(_brandName), "You must enter a brand name.");
            base.Validate();
        }
    }
}
