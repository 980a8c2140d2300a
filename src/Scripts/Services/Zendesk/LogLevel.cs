namespace ZendeskSDK {
	/// <summary>
	/// Log Levels that the SDK supports.
	/// </summary>
	public enum LogLevel
	{
		/// <summary>
		/// Show only error log messages.
		/// </summary>
		Error = 0,
		/// <summary>
		/// Show warnings and error log messages.
		/// </summary>
		Warn = 1,
		/// <summary>
		/// Show info, warning, and error log messages.
		/// </summary>
		Info = 2,
		/// <summary>
		/// Show debug, info, warning, and error log messages.
		/// </summary>
		Debug = 3,
		/// <summary>
		/// Show all available log messages.
		/// </summary>
		Verbose = 4
	};
}
