// Stand-in for the vendor's document classification SDK (PepperSDK): a document class found in an image.
namespace PepperSDK
{
    public class PPDocumentClass
    {
        public PPDocumentClass(PPDocumentClassEnum type)
        {
            Type = type;
        }

        public PPDocumentClassEnum Type { get; }
    }
}
