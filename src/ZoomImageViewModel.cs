/*
 * Holds the image string a zoom view shows, set once at construction.
 */
namespace Acquisition
{
    public class ZoomImageViewModel
    {
        public string Image { get; set; }

        public ZoomImageViewModel(string image)
        {
            this.Image = image;
        }
    }
}
