namespace FullInspector {
    /// <summary>
    /// Types of comments display in the inspector. This is used via the <see cref="T:FullInspector.InspectorCommentAttribute"/>.
    /// </summary>
    public enum CommentType {
        /// <summary>
        /// No comment.
        /// </summary>
        None,

        /// <summary>
        /// Informational, will be displayed in the editor theme color.
        /// </summary>
        Info,

        /// <summary>
        /// Warning, will be displayed in yellow.
        /// </summary>
        Warning,

        /// <summary>
        /// Error, will be displayed in red.
        /// </summary>
        Error
    }
}
