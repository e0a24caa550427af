namespace IXVEVO.ExtensionsVm.ActionCenter
{
    /// <summary>
    ///     One paragraph of an alert's text: its resource and the element id of the link it
    ///     holds, if any.
    /// </summary>
    public class ResRec
    {
        public ResRec(string resID, string linkID = null)
        {
            this.resID = resID;
            this.linkID = linkID;
        }

        /// <summary>
        ///     The resource identifier of the paragraph's text.
        /// </summary>
        public string resID;

        /// <summary>
        ///     An ActionCenterElement id such as idEWSLink, or null for plain text.
        /// </summary>
        public string linkID;
    }
}
