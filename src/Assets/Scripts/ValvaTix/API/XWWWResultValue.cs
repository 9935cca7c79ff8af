public enum XWWWResultValue
{
    SUCCEED = 0,
}
