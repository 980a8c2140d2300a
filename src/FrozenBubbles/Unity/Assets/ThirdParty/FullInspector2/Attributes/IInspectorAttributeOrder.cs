namespace FullInspector {
    /// <summary>
    /// Used for attributes that describe the order of a field within the inspector.
    /// </summary>
    public interface IInspectorAttributeOrder {
        /// <summary>
        /// Lower (even negative) values mean that the field will appear before other fields.
        /// </summary>
        double Order { get; }
    }
}
