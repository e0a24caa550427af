namespace IXVEVO.Diagnostics.Abstractions
{
	/// <summary>
	/// Network category respons base.
	/// </summary>
	public class NwCategoryResponse
	{
		/// <summary>
		/// Gets or sets the result.
		/// </summary>
		/// <value>The result.</value>
		public NetworkCategoryResult Result { get; set; }

		/// <summary>
		/// Gets or sets the message.
		/// </summary>
		/// <value>The message.</value>
		public string Message { get; set; }
	}

	/// <summary>
	/// Get nw category response
	/// </summary>
	public class GetNwCategoryResponse : NwCategoryResponse
	{
		/// <summary>
		/// Starts as Unknown so a reply that never sets the category does not read as a real
		/// category.
		/// </summary>
		public GetNwCategoryResponse() {
			Category = WifiNetworkCategory.Unknown;
		}
		public WifiNetworkCategory Category { get; set; }
	}

	/// <summary>
	/// Set nw category response
	/// </summary>
	public class SetNwCategoryResponse : NwCategoryResponse
	{
	}

}
