/*
 * Describes a page layout: margin, page, viewable and picture-holder sizes, crop and multi-page
 * flags, color mode, and a typed Equals for comparing two descriptions.
 */
using System;

namespace IXVEVO.ExtensionsVm.IppPrintVm.Abstractions
{
    public interface IPageDescription
    {

        RectSize Margin { get; set; }
        RectSize PageSize { get; set; }
        RectSize ViewablePageSize { get; set; }
        RectSize PictureHolderSize { get; set; }
        Boolean IsContentCropped { get; set; }
        Boolean IsMultiPageDocType { get; set; }
        PrintColorMode ColorMode { get; set; }

        bool Equals(IPageDescription other);
    }
}
