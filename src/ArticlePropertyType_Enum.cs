/// <summary>
/// A furniture attribute, as keyed in column 8 of ObjCsv.txt ("attrId#value"): 1 is the money it
/// earns, 2 the interaction time it adds. CBuildingUI indexes its icon list with these numbers.
/// </summary>
public enum ArticlePropertyType_Enum
{
    MoneyType = 1,
    InteractionTime = 2,
}
