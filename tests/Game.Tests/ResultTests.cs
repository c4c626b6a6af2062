/*
 * Result.ConvertResult is given three server bodies. The first is a success whose JSONData is read
 * back through GetData, the second is a failure whose ErrorInfo carries its message, and the third
 * is a non-JSON body, which becomes a failure with the raw body as its message.
 */
using Xunit;

// The server's envelope as Result reads it.
public class ResultTests
{
    [Fact]
    public void ConvertResultReadsASuccessWithItsData()
    {
        // JSONData is escaped twice, because the envelope holds the payload as a string that
        // GetData then parses into DanceStartResultDTO.
        Result result = Result.ConvertResult("{\"Success\":true,\"ErrorInfo\":null,\"JSONData\":\"{\\\"canStartDance\\\":true}\"}");

        Assert.True(result.Success);
        Assert.True(result.GetData<DanceStartResultDTO>().canStartDance);
    }

    [Fact]
    public void ConvertResultReadsAFailureWithItsMessage()
    {
        Result result = Result.ConvertResult("{\"Success\":false,\"ErrorInfo\":{\"ErrorCode\":3,\"Message\":\"insufficient_currency\",\"StackTrace\":\"\"},\"JSONData\":null}");

        Assert.False(result.Success);
        Assert.Equal("insufficient_currency", result.ErrorInfo.Message);
    }

    [Fact]
    public void ConvertResultTurnsABodyThatIsNotJsonIntoAFailure()
    {
        Result result = Result.ConvertResult("<html>Bad Gateway</html>");

        Assert.False(result.Success);
        Assert.Equal("<html>Bad Gateway</html>", result.ErrorInfo.Message);
    }
}
