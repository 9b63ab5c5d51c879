// Stands in for FFImageLoading's ITransformation: a transformation applied to a loaded image.
namespace FFImageLoading.Work
{
    public interface ITransformation
    {
    }
}
