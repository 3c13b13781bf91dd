namespace SolneVo.Service
{
	/// <summary>
	/// Cookie Manager
	/// </summary>
	public interface ICookieManager
	{
		/// <summary>
		/// Refreshes the authentication cookie; takes no arguments.
		/// </summary>
		void UpdateAuthCookie();
	}
}
