public enum BgType
{
    OK,
    Warn,
    Error
}

public class DataDef
{
}
