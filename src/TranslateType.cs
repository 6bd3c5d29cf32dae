/// <summary>
/// How a guide highlight reaches its target, as numbered in column 9 of Guide.txt: at once, or
/// moving there over the step's move time.
/// </summary>
public enum TranslateType
{
    Direct = 0,
    Smooth = 1,
}
