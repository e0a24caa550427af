// Stand-in for the vendor's document classification SDK (PepperSDK): how the content of an image is
// turned from upright.
namespace PepperSDK
{
    public class PPDocumentOrientation
    {
        public PPDocumentOrientation(PPDocumentOrientationEnum type)
        {
            Type = type;
        }

        public PPDocumentOrientationEnum Type { get; }
    }
}
