using System;

/// <summary>
/// Store categories; flags, so several can be chosen at once.
/// </summary>
[Flags]
public enum StoreFilter
{
	None = 0,
	CircuitBoards = 1,
	Items = 2,
	Currency = 4,
	All = CircuitBoards | Items | Currency
}
