namespace FullInspector {
    /// <summary>
    /// Metadata items for objects in a serialization <see cref="T:FullInspector.Graph"/> must implement this interface if their data should
    /// be serialized along with the graph.
    /// </summary>
    public interface IGraphMetadataItemPersistent {
        /// <summary>
        /// Should the graph metadata item be serialized? For example, if the metadata item holds
        /// an index for displaying the type in a list of serializable types then you would return
        /// false; because the index is meant only for quick visualization of the metadata item
        /// state and will not be used after reloading the metadata.
        /// </summary>
        bool ShouldSerialize ();
    }
}
