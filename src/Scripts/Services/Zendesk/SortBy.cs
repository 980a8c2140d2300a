namespace ZendeskSDK {
	/// <summary>
	/// Fields that results can be sorted by.
	/// </summary>
	public enum SortBy
	{
		/// <summary>
		/// Values are explicit, so each field keeps its number if members are reordered.
		/// </summary>
		Position = 0,
		Title = 1,
		CreatedAt = 2,
		UpdatedAt = 3
	};
}
