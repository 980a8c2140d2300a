namespace ZendeskSDK {
	/// <summary>
	/// Actions that can be taken in a RMA alert.
	/// </summary>
	public enum ZDKRMAAction
	{
		/// <summary>
		///	This action will happen when user has select to rate the application.
		/// </summary>
		ZDKRMARateApp = 1,
		/// <summary>
		///	This action will happen when user has selected to send feedback on the application.
		/// </summary>
		ZDKRMASendFeedback = 2,
		/// <summary>
		/// This action will happen when user has selected to never display RMA again.
		/// </summary>
		ZDKRMADontAskAgain = 3,	
		/// <summary>
		/// This action will happen when the RMA has been undisplayed by something else than the user.
		/// </summary>
		ZDKRMAUndisplayed = 4
	};
}
