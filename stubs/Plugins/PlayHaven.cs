// Stand-in for the PlayHaven SDK's types: the purchase resolutions reported back to it.
namespace PlayHaven
{
	public enum PurchaseResolution
	{
		Buy,
		Cancel,
		Error
	}
}
