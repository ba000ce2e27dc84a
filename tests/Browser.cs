/*
 * Plays the web form's client over HTTP and reaches the page's MySQL database directly. One
 * HttpClient with a cookie container carries the session from the optional login request through
 * Open and every later Post. Open fetches the page and keeps its URL and HTML. Post rebuilds the
 * form from that HTML, overrides some fields and replaces Html with the reply, which CheckBoxOf
 * then searches, so a test must Open before it posts. The static Sql and Member helpers seed rows
 * and read values back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using MySql.Data.MySqlClient;

// Drives the served page as a browser does, and sets up and reads rows of the page's database.
public class Browser
{
    public static readonly string PageUrl = "http://127.0.0.1:8080/membermergpoint.aspx";
    const string Db = "Server=127.0.0.1;Port=3306;Database=pos;Uid=pos;Pwd=pos;SslMode=Disabled;CharSet=utf8mb4";

    readonly HttpClient http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
    string url;
    public string Html;

    // Logs in first through the stand-in login (such as "LangID=1&Staffid=7"), as the member-administration program does.
    public Browser(string login = null)
    {
        // Only the cookies of this request matter; its body is thrown away. The login URL comes
        // from swapping the page name in PageUrl.
        if (login != null) http.GetStringAsync(PageUrl.Replace("membermergpoint.aspx", "login.aspx?" + login)).Wait();
    }

    public string Open(string memberCode)
    {
        // A null code requests the page with no query string at all.
        url = memberCode == null ? PageUrl : PageUrl + "?MemberCode=" + WebUtility.UrlEncode(memberCode);
        return Html = http.GetStringAsync(url).Result;
    }

    // Posts the form back with the values the page holds, changed by the given fields.
    public string Post(params (string name, string value)[] fields)
    {
        var form = new Dictionary<string, string>();
        // Every named input except submit buttons and check boxes is sent back, hidden state
        // fields included. The result matches a browser that clicked nothing and ticked nothing,
        // and callers add buttons and ticks through fields.
        foreach (Match input in Regex.Matches(Html, "<input [^>]*>"))
        {
            var attr = Regex.Matches(input.Value, "(\\w+)=\"([^\"]*)\"").ToDictionary(a => a.Groups[1].Value, a => WebUtility.HtmlDecode(a.Groups[2].Value));
            if (attr.ContainsKey("name") && attr["type"] != "submit" && attr["type"] != "checkbox")
                form[attr["name"]] = attr.GetValueOrDefault("value", "");
        }
        // A select sends its marked option, or its first option when none is marked, as a browser
        // would.
        foreach (Match select in Regex.Matches(Html, "<select name=\"([^\"]*)\".*?</select>", RegexOptions.Singleline))
        {
            Match option = Regex.Match(select.Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
            form[select.Groups[1].Value] = (option.Success ? option : Regex.Match(select.Value, "<option value=\"([^\"]*)\"")).Groups[1].Value;
        }
        // Given fields replace or add entries, so one Post can fire an event, press a button or
        // tick boxes.
        foreach (var (name, value) in fields)
            form[name] = value;
        return Html = http.PostAsync(url, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
    }

    /// <summary>
    /// Posts back as if the owner drop-down changed: __EVENTTARGET names the control, and the new
    /// value replaces its selection.
    /// </summary>
    public string Choose(string memberId) => Post(("__EVENTTARGET", "DdlMemberName"), ("DdlMemberName", memberId));

    // The name of the check box in the grid row of that member id.
    public string CheckBoxOf(long memberId) =>
        Regex.Match(Html, "name=\"([^\"]*ckID)\"[^>]*></td><td>" + memberId + "</td>").Groups[1].Value;

    public static object Sql(string sql, params object[] values)
    {
        using var conn = new MySqlConnection(Db);
        conn.Open();
        using var cmd = new MySqlCommand(sql, conn);
        // Values bind in order to @p0, @p1 and so on, so queries refer to them by position.
        for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
        // An insert returns no result set, so a batch such as "insert ...; select
        // last_insert_id()" yields the select's value.
        return cmd.ExecuteScalar();
    }

    public static long Member(string code, string firstName, object expireDate = null, decimal? summary = null, int deleted = 0)
    {
        // insert ignore skips the duplicate key once the group row exists, so every member can
        // repeat it.
        Sql("insert ignore into membergroup values (1, 'Gold')");
        // last_insert_id() comes back as an unsigned 64-bit value, hence the unboxing to ulong
        // before the cast to long.
        long id = (long)(ulong)Sql("insert into members (MemberCode, MemberGroupID, MemberFirstName, MemberLastName, ExpireDate, Deleted) values (@p0, 1, @p1, 'Test', @p2, @p3); select last_insert_id()",
            code, firstName, expireDate, deleted);
        if (summary != null) Sql("insert into rewardpointsummary values (@p0, @p1, now())", id, summary);
        return id;
    }

    /// <summary>
    /// Ten hex digits of a fresh GUID give each test its own member code, so rows from other tests
    /// never match its lookups.
    /// </summary>
    public static string NewCode() => "T" + System.Guid.NewGuid().ToString("N").Substring(0, 10);
}
