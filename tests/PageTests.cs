using Xunit;
using static Browser;

public class PageTests
{
    [Fact]
    public void OpeningThePageFillsTheCodesTheOwnerListAndThePointFromHistory()
    {
        string code = NewCode();
        long first = Member(code, "Anong"), second = Member(code, "Boon"), deleted = Member(code, "Gone", deleted: 1);
        long dup = Member(code + "_DUP", "Dup");
        Sql("insert into rewardpointhistory (HistoryID, MemberID, TotalPoint) values (uuid(), @p0, 30), (uuid(), @p0, 12)", dup);

        string html = new Browser().Open(code + "_DUP");

        Assert.Contains("ระบบจัดการแต้มสมาชิก", html);
        Assert.Contains($"name=\"txtMemberCode\" id=\"txtMemberCode\" type=\"text\" readonly=\"readonly\" value=\"{code}\"", html);
        Assert.Contains($"value=\"{code}_DUP\"", html);
        Assert.Contains("<option value=\"0\">Please choose</option>", html);
        Assert.Contains($"<option value=\"{first}\">{first} - Anong Test</option>", html);
        Assert.Contains($"<option value=\"{second}\">{second} - Boon Test</option>", html);
        Assert.DoesNotContain($"<option value=\"{deleted}\">", html);
        Assert.DoesNotContain($"<option value=\"{dup}\">", html);
        Assert.Contains("document.getElementById(\"txtPoint2\").value = '42 แต้ม';", html);
        Assert.Equal(42m, Sql("select TotalPoint from rewardpointsummary where MemberID = @p0", dup));
    }

    [Fact]
    public void TheEnglishPageReadsThePointFromTheSummary()
    {
        string code = NewCode();
        Member(code, "Eve", summary: 15);

        string html = new Browser(langId: "1").Open(code);

        Assert.Contains("Member Point Management", html);
        Assert.Contains("value=\"Merge Point\"", html);
        Assert.Contains("document.getElementById(\"txtPoint2\").value = '15 Point';", html);
    }

    [Fact]
    public void WithoutAMemberCodeThePageClosesItself()
    {
        Assert.Contains("window.close();", new Browser().Open(null));
    }
}
