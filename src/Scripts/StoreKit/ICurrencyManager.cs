// A store of virtual currency, such as TapjoyCurrencyManager.
public interface ICurrencyManager
{
	// null while connecting, then whether the store is ready.
	bool? Ready { get; }

	int Credits { get; }
}
