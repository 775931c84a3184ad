/*
 * Store result codes; OK is 0, so a default StoreError field reads OK, and the failure codes run
 * from 1 to 4.
 */
namespace GarbeRio.Extraordinaries.Server
{
	public enum StoreError
	{
		OK						= 0,
		COULD_NOT_REACH_APPSTORE,
		PURCHASE_EXISTS,
		RECEIPT_INVALID,
		TRANSACTION_FAILED
	}
}
