/// <summary>The list sort parameters' names for the orders that SortMenu.Result.orderType holds.</summary>
public static class ListParam
{
	public static class OrderType
	{
		public const SortMenu.ORDER_TYPE ASC = SortMenu.ORDER_TYPE.ASC;
		public const SortMenu.ORDER_TYPE DESC = SortMenu.ORDER_TYPE.DESC;
	}
}
