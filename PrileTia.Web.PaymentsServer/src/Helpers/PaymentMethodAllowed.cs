/*
 * Describes whether one payment method is allowed and whether it requires a confirmation URL, and
 * carries its image as an inline data URI together with the image's pixel size. Setting byteImage
 * loads a file under the site's Img folder and fills byteImage, heightImage and widthImage in one
 * step.
 */
using SM.AdminPasarelas.Helpers;
using System;
using System.Drawing;
using System.IO;
using System.Web.Hosting;

namespace PrileTia.Web.PaymentsServer.Helpers
{
    public class PaymentMethodAllowed
    {
        public int idPaymentMethod { get; set; }
        public TypePaymentMethod typePaymentMethod { get; set; }
        public PaymentMethod paymentMethod { get; set; }
        public bool allow { get; set; }
        public bool requireUrlConfirmation { get; set; }
        public int heightImage { get; set; }
        public int widthImage { get; set; }

        private string _byteImage;
        public string byteImage
        {
            get
            {
                return _byteImage;
            }
            set
            {
                // The value is appended to the mapped Img path with no separator inserted. After
                // the set, the getter returns the encoded data URI, not the file name that was
                // assigned.
                using (System.Drawing.Image image = System.Drawing.Image.FromFile(HostingEnvironment.MapPath("~/Img") + value))
                {
                    using (MemoryStream m = new MemoryStream())
                    {
                        image.Save(m, image.RawFormat);
                        byte[] imageBytes = m.ToArray();
                        string base64String = Convert.ToBase64String(imageBytes);
                        string imageUrl = "data:image/png;base64," + base64String;
                        _byteImage = imageUrl;
                        heightImage = image.Height;
                        widthImage = image.Width;
                    }
                    
                }

            }
        }
    }
}
