namespace ZendeskSDK {
	/// <summary>
	/// Directions that results can be sorted in.
	/// </summary>
	public enum SortOrder
	{
		/// <summary>
		/// Ascending is 0, so an unset field means ascending.
		/// </summary>
		Ascending = 0,
		Descending = 1
	};
}
