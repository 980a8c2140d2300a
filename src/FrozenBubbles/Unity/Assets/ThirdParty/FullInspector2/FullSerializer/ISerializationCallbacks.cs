namespace FullInspector {
    /// <summary>
    /// Provide various event callbacks to allow the user to perform object-specific actions. This implements
    /// the <see cref="T:FullInspector.ISerializationCallbacks"/> API, but through an interface. Feel free to
    /// generate AOT dummies. <para />
    ///
    /// It is suggested to use the <see cref="T:FullInspector.SerializationCallbacks`1"/> API instead of directly having your
    /// class implement the callbacks interface, as this enables cross-platform support and is more flexible to changes.
    /// </summary>
    public interface ISerializationCallbacks {
        /// <summary>
        /// Called just before the object is serialized. This is not called when the
        /// serialized value is null.
        /// </summary>
        void OnBeforeSerialize ();

        /// <summary>
        /// Called immediately after the object is serialized, assuming that the object
        /// was serialized and not null.
        /// </summary>
        void OnAfterSerialize();

        /// <summary>
        /// Called just before the object is deserialized. This is not called if the
        /// serialized json state is null.
        /// </summary>
        void OnBeforeDeserialize();

        /// <summary>
        /// Called just after the object is deserialized, assuming that the object was
        /// deserialized and not null.
        /// </summary>
        void OnAfterDeserialize();
    }
}
