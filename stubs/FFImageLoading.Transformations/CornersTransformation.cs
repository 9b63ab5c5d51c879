// Stands in for FFImageLoading's CornersTransformation: cut or rounded image corners of given sizes.
using System.Globalization;
using FFImageLoading.Work;

namespace FFImageLoading.Transformations
{
    public enum CornerTransformType
    {
        TopLeftCut,
        TopRightCut,
        BottomLeftCut,
        BottomRightCut,
        TopLeftRounded,
        TopRightRounded,
        BottomLeftRounded,
        BottomRightRounded,
        AllCut,
        LeftCut,
        RightCut,
        TopCut,
        BottomCut,
        AllRounded,
        LeftRounded,
        RightRounded,
        TopRounded,
        BottomRounded
    }

    public class CornersTransformation : ITransformation
    {
        public CornersTransformation()
            : this(20d, 20d, 20d, 20d, CornerTransformType.AllRounded)
        {
        }

        public CornersTransformation(double cornersSize, CornerTransformType cornersTransformType)
            : this(cornersSize, cornersSize, cornersSize, cornersSize, cornersTransformType)
        {
        }

        public CornersTransformation(double topLeftCornerSize, double topRightCornerSize, double bottomLeftCornerSize,
            double bottomRightCornerSize, CornerTransformType cornersTransformType)
        {
            TopLeftCornerSize = topLeftCornerSize;
            TopRightCornerSize = topRightCornerSize;
            BottomLeftCornerSize = bottomLeftCornerSize;
            BottomRightCornerSize = bottomRightCornerSize;
            CornersTransformType = cornersTransformType;
        }

        public CornerTransformType CornersTransformType { get; set; }

        public double TopLeftCornerSize { get; set; }

        public double TopRightCornerSize { get; set; }

        public double BottomLeftCornerSize { get; set; }

        public double BottomRightCornerSize { get; set; }

        public string Key => string.Format(CultureInfo.InvariantCulture,
            "CornersTransformation,cornersSizes={0},{1},{2},{3},cornersTransformType={4}",
            TopLeftCornerSize, TopRightCornerSize, BottomLeftCornerSize, BottomRightCornerSize, CornersTransformType);
    }
}
