/// <summary>
/// Error codes shown to the player with an error (Alert's code label); ToText() gives the code.
/// </summary>
public enum ErrorCode
{
	[Text("E100")] SERVER_DEFAULT_ERROR,
	[Text("E101")] SERVER_FAILED_PARSE_REQUEST,
	[Text("E102")] SERVER_FAILED_CONNECTION,
	[Text("E103")] SERVER_REQUEST_TIMEOUT,
	[Text("E104")] SERVER_SESSION_TIMEOUT,
	[Text("E105")] SERVER_FAILED_PARSE_RESPONSE,
	[Text("E200")] SHOP_COST_MONEY_ZERO,
	[Text("E201")] SHOP_INVALID_PARAM,
	[Text("E202")] SHOP_INVALID_RECEIPT,
	[Text("E203")] SHOP_PURCHASED,
	[Text("E204")] SHOP_ILLEGAL_DATA,
	[Text("E205")] SHOP_NODATA_MAINTENAUNCE,
	[Text("E300")] GACHA_NODATA_MAINTENANCE,
}
