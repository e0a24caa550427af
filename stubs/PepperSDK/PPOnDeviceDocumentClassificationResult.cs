// Stand-in for the vendor's document classification SDK (PepperSDK): what an on-device classification
// found, the likeliest first.
namespace PepperSDK
{
    public class PPOnDeviceDocumentClassificationResult
    {
        public PPOnDeviceDocumentClassificationResult(PPDocumentClass[] classes, PPDocumentOrientation[] orientations)
        {
            Classes = classes;
            Orientations = orientations;
        }

        public PPDocumentClass[] Classes { get; }

        public PPDocumentOrientation[] Orientations { get; }
    }
}
