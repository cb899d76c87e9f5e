/// <summary>HTTP status codes the client compares against.</summary>
public static class ULConstantHttp
{
    public const long OK_200 = 200;
}
