/*
 * Checks the member point page end to end against the running server and database through Browser.
 * Each test seeds its own members under a fresh code from NewCode and drives the page with Open,
 * Choose and Post. It then asserts on the returned HTML and reads the tables back with Sql. Tests
 * share the database but not rows, since every lookup is keyed by the test's own code or member
 * ids.
 */
using System;
using Xunit;
using static Browser;

public class PageTests
{
    [Fact]
    public void OpeningThePageFillsTheCodesTheOwnerListAndThePointFromHistory()
    {
        string code = NewCode();
        // Three members share the code, and the deleted one must stay out of the owner list.
        long first = Member(code, "Anong"), second = Member(code, "Boon"), deleted = Member(code, "Gone", deleted: 1);
        long dup = Member(code + "_DUP", "Dup");
        // The _DUP member has no summary row; its history totals 30 + 12 = 42.
        Sql("insert into rewardpointhistory (HistoryID, MemberID, TotalPoint) values (uuid(), @p0, 30), (uuid(), @p0, 12)", dup);

        // Opening the _DUP code shows the bare code in txtMemberCode, and the owner list holds
        // members of the bare code only, so the _DUP member itself is not offered.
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
        // No summary was seeded, so a summary of 42 shows that the page stored the history total
        // it displayed.
        Assert.Equal(42m, Sql("select TotalPoint from rewardpointsummary where MemberID = @p0", dup));
    }

    [Fact]
    public void TheEnglishPageReadsThePointFromTheSummary()
    {
        string code = NewCode();
        Member(code, "Eve", summary: 15);

        // LangID=1, sent through the login URL, switches the texts to English, and the seeded
        // summary of 15 is shown as it stands.
        string html = new Browser("LangID=1").Open(code);

        Assert.Contains("Member Point Management", html);
        Assert.Contains("value=\"Merge Point\"", html);
        Assert.Contains("document.getElementById(\"txtPoint2\").value = '15 Point';", html);
    }

    [Fact]
    public void WithoutAMemberCodeThePageClosesItself()
    {
        Assert.Contains("window.close();", new Browser().Open(null));
    }

    [Fact]
    public void ChoosingTheOwnerListsTheOtherMembersAndShowsItsPoint()
    {
        string code = NewCode();
        // Dated carries a point and an expiry, and Undated neither, so Undated's last two cells
        // hold &nbsp;. The point 5 renders as 5.00 and the expiry day first.
        long owner = Member(code, "Owner", summary: 10), dated = Member(code, "Dated", expireDate: "2027-05-31", summary: 5);
        long undated = Member(code, "Undated"), deleted = Member(code, "Gone", deleted: 1);
        var browser = new Browser();
        browser.Open(code);

        string html = browser.Choose(owner.ToString());

        Assert.Contains($"<td>{dated}</td><td>{code}</td><td>Gold</td><td>Dated Test</td><td>5.00</td><td>31-05-2027</td>", html);
        Assert.Contains($"<td>{undated}</td><td>{code}</td><td>Gold</td><td>Undated Test</td><td>&nbsp;</td><td>&nbsp;</td>", html);
        Assert.DoesNotContain($"<td>{owner}</td>", html);
        Assert.DoesNotContain($"<td>{deleted}</td>", html);
        Assert.Contains("document.getElementById(\"txtPoint\").value = '10 แต้ม';", html);
        // Value 0 is the placeholder option; choosing it leaves no grid, so no check box name
        // remains.
        Assert.DoesNotContain("ckID", browser.Choose("0"));
    }

    [Fact]
    public void TheGridShowsItsNextPage()
    {
        string code = NewCode();
        long owner = Member(code, "Owner");
        // The owner is left out of the grid, so twelve rows remain. With rows in insert order, P10
        // on page one and P11 on page two put ten rows on a page.
        for (int i = 1; i <= 12; i++) Member(code, "P" + i.ToString("00"));
        var browser = new Browser();
        browser.Open(code);
        Assert.Contains("<td>P10 Test</td>", browser.Choose(owner.ToString()));

        // The grid pager posts back with the event argument Page$2.
        string html = browser.Post(("__EVENTTARGET", "gvReport"), ("__EVENTARGUMENT", "Page$2"));

        Assert.Contains("<td>P11 Test</td>", html);
        Assert.Contains("<td>P12 Test</td>", html);
        Assert.DoesNotContain("<td>P01 Test</td>", html);
    }

    [Fact]
    public void MergingMovesTheTickedMembersPointsAndRowsToTheOwner()
    {
        string code = NewCode();
        long owner = Member(code, "Owner's", summary: 10), first = Member(code, "First", summary: 5), second = Member(code, "Second", summary: 7);
        // Kept is not ticked and must keep its 3 points and stay undeleted.
        long kept = Member(code, "Kept", summary: 3);
        // The history row of First and the redeem order of Second must move to the owner.
        string history = (string)Sql("insert into rewardpointhistory (HistoryID, MemberID, TotalPoint) values (uuid(), @p0, 5); select HistoryID from rewardpointhistory where MemberID = @p0", first);
        long redeem = (long)(ulong)Sql("insert into redeempointordertransaction (MemberID) values (@p0); select last_insert_id()", second);
        var browser = new Browser();
        browser.Open(code);
        browser.Choose(owner.ToString());

        // The button's name and value post as a browser sends the clicked submit, and a check box
        // sends "on" only when ticked.
        string html = browser.Post(("bntMergePoint", "รวมแต้ม"), (browser.CheckBoxOf(first), "on"), (browser.CheckBoxOf(second), "on"));

        Assert.Contains($"alert('รวมแต้มได้ 22 แต้ม ให้กับ {owner} - Owner\\u0027s Test');", html);
        Assert.Equal(22m, Sql("select TotalPoint from rewardpointsummary where MemberID = @p0", owner));
        Assert.Equal(2L, Convert.ToInt64(Sql("select count(*) from members where MemberID in (@p0, @p1) and Activated = 0 and Deleted = 1", first, second)));
        Assert.Equal(0L, Convert.ToInt64(Sql("select count(*) from rewardpointsummary where MemberID in (@p0, @p1)", first, second)));
        // The cast to int is needed because these MemberID columns read back as int, while Member
        // returns long.
        Assert.Equal((int)owner, Sql("select MemberID from rewardpointhistory where HistoryID = @p0", history));
        Assert.Equal((int)owner, Sql("select MemberID from redeempointordertransaction where TransactionID = @p0", redeem));
        Assert.Equal(3m, Sql("select TotalPoint from rewardpointsummary where MemberID = @p0", kept));
        Assert.Equal(0L, Convert.ToInt64(Sql("select Deleted from members where MemberID = @p0", kept)));
    }

    [Fact]
    public void MergingNeedsAnOwnerTickedMembersAndTheirPoints()
    {
        string code = NewCode();
        long owner = Member(code, "Owner", summary: 10), pointless = Member(code, "Pointless");
        var browser = new Browser();
        browser.Open(code);

        // The first merge is posted with no owner chosen. Each later alert appears once the
        // previous condition is met: an owner, then a ticked member, then a ticked member with
        // points.
        Assert.Contains("alert('กรุณาเลือกรายการ สมาชิก ผู้ถือครอง');", browser.Post(("bntMergePoint", "รวมแต้ม")));
        browser.Choose(owner.ToString());
        Assert.Contains("alert('กรุณาเลือกสมาชิก หรือ ไม่มีสมาชิก ที่สามารถรวมแต้มได้');", browser.Post(("bntMergePoint", "รวมแต้ม")));
        Assert.Contains("alert('สมาชิกที่เลือกเพื่อรวมแต้ม ไม่มีแต้ม');", browser.Post(("bntMergePoint", "รวมแต้ม"), (browser.CheckBoxOf(pointless), "on")));
        Assert.Equal(0L, Convert.ToInt64(Sql("select Deleted from members where MemberID = @p0", pointless)));
    }

    [Fact]
    public void AdjustingAddsAndReducesTheSummaryAndWritesHistory()
    {
        string code = NewCode();
        long member = Member(code, "Adjusted");
        Sql("insert into rewardpointhistory (HistoryID, MemberID, TotalPoint) values (uuid(), @p0, 100)", member);
        var browser = new Browser();
        browser.Open(code);

        // The 100 points in history become the base: 100 + 25 = 125, with PreviousPoint 100 in the
        // new history row. The reason's apostrophe must reach the database unchanged.
        string html = browser.Post(("txtAddpoint", "25"), ("txtAddPointReason", "it's a gift"), ("bntAddpoint", "ปรับปรุง"));

        Assert.Contains("alert('ทำรายการเรียบร้อย แต้มที่ทำการเพิ่ม 25 แต้ม');", html);
        Assert.Equal(125m, Sql("select TotalPoint from rewardpointsummary where MemberID = @p0", member));
        // StaffID is 0 without a login.
        Assert.Equal(0, Sql("select StaffID from rewardpointhistory where MemberID = @p0 and PointType = 5 and TotalPoint = 25 and PreviousPoint = 100 and Reason = 'it''s a gift'", member));

        // After logging in as Staffid=7, the -40 adjustment is recorded against staff 7 and takes
        // 125 down to 85.
        browser = new Browser("Staffid=7");
        browser.Open(code);
        browser.Post(("txtAddpoint", "-40"), ("txtAddPointReason", "returned"), ("bntAddpoint", "ปรับปรุง"));

        Assert.Equal(85m, Sql("select TotalPoint from rewardpointsummary where MemberID = @p0", member));
        Assert.Equal(7, Sql("select StaffID from rewardpointhistory where MemberID = @p0 and PointType = 5 and TotalPoint = -40 and PreviousPoint = 125 and Reason = 'returned'", member));
    }

    [Fact]
    public void AdjustingNeedsOneMemberAWholeNumberAndAReasonAndLogsAFailingStatement()
    {
        string code = NewCode(), twice = NewCode(), nobody = NewCode();
        long member = Member(code, "Single", summary: 10);
        Member(twice, "One");
        Member(twice, "Two");
        // Each adjustment opens a new Browser, so nothing from an earlier post carries over.
        string Adjust(string memberCode, string point, string reason)
        {
            var browser = new Browser();
            browser.Open(memberCode);
            return browser.Post(("txtAddpoint", point), ("txtAddPointReason", reason), ("bntAddpoint", "ปรับปรุง"));
        }

        // Each call breaks one rule: two members share the code, no member has it, the point is
        // not a whole number, or the reason is blank.
        Assert.Contains($"alert('ไม่สามารถทำรายการได้ เนี่องจากมีค้นหา member {twice} ได้มากกว่าหนึ่งรายการ กรุณาทำการรวมแต้มก่อน');", Adjust(twice, "5", "r"));
        Assert.Contains("alert('ไม่สามารถทำรายการได้ เนี่องจากไม่พบสมาชิกที่ใช้รหัสนี้');", Adjust(nobody, "5", "r"));
        Assert.Contains("alert('กรุณาระบุจำนวนเป็นตัวเลข');", Adjust(code, "1.5", "r"));
        Assert.Contains("alert('กรุณาระบุใส่เหตุผลของการแก้ไขก่อน');", Adjust(code, "5", " "));
        // A reason of over 300 characters overflows its column. The database error reaches the
        // page, and the failing statement, which holds the reason, is stored once in errordetail.
        string tooLong = code + new string('x', 300);
        Assert.Contains("Data too long", Adjust(code, "5", tooLong));
        Assert.Equal(1L, Convert.ToInt64(Sql("select count(*) from errordetail where ErrorSQL like @p0", "%" + tooLong + "%")));
        // None of the refused or failed adjustments changed the point, so the summary still holds
        // 10.
        Assert.Equal(10m, Sql("select TotalPoint from rewardpointsummary where MemberID = @p0", member));
    }
}
