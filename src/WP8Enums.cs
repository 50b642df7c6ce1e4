/// <summary>
/// Lists consume and purchase result codes, dialog results and product kinds. Both result-code sets
/// use 0 for Succeeded, so an unset value reads as success.
/// </summary>
public enum WP8ConsumeCodes
{
    Succeeded = 0,
    NothingToFulfill = 1,
    PurchasePending = 2,
    PurchaseReverted = 3,
    ServerError = 4
}

public enum WP8DialogResult
{
    YES = 0,
    NO = 1,
    RATED = 2,
    REMIND = 3,
    DECLINED = 4
}

public enum WP8PurchaseCodes
{
    Succeeded = 0,
    AlreadyPurchased = 1,
    NotFulfilled = 2,
    NotPurchased = 3
}

public enum WP8PurchaseProductType
{
    Consumable = 0,
    Durable = 1
}
