/// <summary>
/// How a guide highlight reaches its target, as numbered in column 9 of Guide.txt: Direct is at
/// once; any other number moves it there over the step's move time.
/// </summary>
public enum TranslateType
{
    Direct = 0,
}
