/*
 * Declares the item contracts behind print previews. An image item holds sizes, the image path and
 * image objects, and offers async validate and generate methods. PDF and generic print items each
 * hold one image item, a page count and an async method that renders a numbered page within a size
 * limit and returns a bool.
 */
using IXVEVO.Jarvis.DeviceSvcs.Definitions;
using HPResourceInstance.Abstractions;
using System.Threading.Tasks;

namespace IXVEVO.ExtensionsVm.IppPrintVm.Abstractions
{
    public interface IPrintImageItem
    {
        string DisplayName { get; set; }
        string ImagePath { get; set; }
        RectSize BitmapImageSize { get; set; }
        RectSize PaperSize { get; set; }
        RectSize Margins { get; set; }

        /// <summary>
        /// These are typed as object, so this contract names no UI framework image type. Callers
        /// must cast them to whatever concrete type the implementation stores.
        /// </summary>
        object BmpImageSource { get; set; }
        object WriteableImage { get; set; }
        RectSize WriteableImagePixelSize { get; set; }

        /// <summary>
        /// copyFile defaults to false, so callers that omit it get the implementation's no-copy
        /// path.
        /// </summary>
        Task<bool> ValidateImage(RectSize suggestedSize, bool copyFile = false);
        Task<bool> GenerateImage(RectSize limit, bool rotateWithHolder, bool isPreview = false, bool isCropped = false);
        Task GenerateWritableImage(RectSize limit, bool asLandscape, bool rotateWithHolder, bool isPreview, bool isCropped);

        bool ShouldRotate { get; set; }
    }
    public interface IPrintPdfItem
    {
        uint PageCount { get; set; }
        IPrintImageItem PrintImageItem { get; set; }
        /// <summary>
        /// Page numbers are uint, so a negative page cannot be passed. Whether numbering starts at
        /// 0 or 1 is left to the implementation.
        /// </summary>
        Task<bool> RenderPdfPage(uint pageNumber, RectSize limit, bool rotateWithHolder, bool isPreview = false);
        bool RequiresPassword { get; set; }
        bool IsNonPdfFile { get; set; }
    }
    public interface IPrintIppItem
    {
        PrintingJobType JobType { get; set; }
        uint PageCount { get; set; }
        IPrintImageItem PrintImageItem { get; set; }
        Task<bool> RenderIppPage(uint pageNumber, RectSize limit);

        /// <summary>
        /// These are the settings tied to this item, which ILastSelectedSettings loads and saves by
        /// a string key.
        /// </summary>
        ILastSelectedSettings LastSavedSettings { get; set; }
    }
}
