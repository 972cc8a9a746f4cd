// Stands in for the Twitter OAuth plugin's token replies (Twitter.RequestTokenResponse, Twitter.AccessTokenResponse).
namespace Twitter
{
	public class RequestTokenResponse
	{
	}

	public class AccessTokenResponse
	{
	}
}
