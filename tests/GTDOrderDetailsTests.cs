/*
 * Drives the GTD order details page over HTTP and checks its raw text answers: the order book of a
 * user with header, date range and pages; one order's summary and detail; custom separators; and
 * the empty or header-only answers. It also checks that the password is masked in the parameter
 * log for plain, Base64 and TripleDES queries, and that failures reach the FE log. The helpers
 * build URLs, read the day's log and encrypt the way the site decrypts.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Xunit;

// Requests to the site that start.sh started, as a caller sends them; the logs are read from src/logs.
public class GTDOrderDetailsTests
{
    const string Page = "http://127.0.0.1:8080/FrontEnd/GTDOrderDetails.aspx?";
    /// <summary>
    /// Ends in '&amp;' so a command can follow, and fixes page 1 with ten rows.
    /// </summary>
    const string Login = "DBIP=127.0.0.1&DBName=gtd&DBUID=gtd&DBPWD=gtd&pg=1&cnt=10&";
    /// <summary>
    /// EncryptTDES derives its key from this, so it must equal the key the site decrypts with.
    /// </summary>
    const string WaveApiKey = "GTD-local-installation-key"; // src/Web.config's WAVE_API_KEY

    static string Get(string query)
    {
        return new WebClient().DownloadString(Page + query);
    }

    static string Log(string module)
    {
        // The name follows LogWriter's module_yyyyMMdd.log pattern, and the path climbs four
        // folders from the test binaries.
        string logFile = "../../../../src/logs/" + module + "_" + DateTime.Now.ToString("yyyyMMdd") + ".log";
        // A missing file reads as empty, so a length taken first is then 0.
        return File.Exists(logFile) ? File.ReadAllText(logFile) : "";
    }

    /// <summary>
    /// Mirrors CommonMethods.DecryptTDES: MD5 of the key, ECB, and the default PKCS7 padding.
    /// </summary>
    static string EncryptTDES(string text)
    {
        TripleDES tripleDes = TripleDES.Create();
        tripleDes.Key = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(WaveApiKey));
        tripleDes.Mode = CipherMode.ECB;
        byte[] plain = Encoding.UTF8.GetBytes(text);
        return Convert.ToBase64String(tripleDes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
    }

    [Theory]
    [InlineData("plain")]
    [InlineData("type=1")]
    [InlineData("type=2")]
    public void LogsTheParametersWithThePasswordMaskedAndAnswersEmptyWhenTheLoginFails(string form)
    {
        // A fresh marker makes this run's lines unique within the shared day's log.
        string marker = Guid.NewGuid().ToString("N");
        string query = "DBIP=127.0.0.1&DBName=gtd&DBUID=gtd&DBPWD=secret" + marker + "&cmd=1&gid=" + marker;
        if (form == "type=1")
        {
            // The query is Base64-encoded and then URL-encoded, since Base64 may hold '+', '/' and
            // '='.
            query = "type=1&enct=" + HttpUtility.UrlEncode(Convert.ToBase64String(Encoding.ASCII.GetBytes(query)));
        }
        else if (form == "type=2")
        {
            query = "type=2&enct=" + HttpUtility.UrlEncode(EncryptTDES(query));
        }

        // Only text appended after this length is searched, so older errors cannot satisfy the
        // check.
        int feLogLength = Log("FE").Length;
        Assert.Equal("", Get(query));
        string parameterLog = Log("ErrorLog");
        Assert.Contains("DBPWD=****&cmd=1&gid=" + marker, parameterLog);
        Assert.DoesNotContain("secret" + marker, parameterLog);
        // The wrong password makes the database login fail, so the page answers empty and logs the
        // exception.
        Assert.Contains("Page_Load | MySqlConnector.MySqlException (0x80004005): Access denied", Log("FE").Substring(feLogLength));
    }

    [Fact]
    public void OrderBookOfOneUserOverADateRangeWithHeaderAndPages()
    {
        string book = Get(Login + "cmd=1&reqheader=1&uid=U1&from=12-01-2026&to=12-02-2026");
        // The header lists columns as name~L~width, joined by '#'.
        Assert.StartsWith("Id~L~25#Date~L~140#", book);
        Assert.EndsWith("Prev Traded Quantity~L~50##"
            + "2#1#12-01-2026#09:15:05#GTD1001#NSE#INFY#EQ#BUY#100#1500.00#1490.00#1600.00#1595.00#Completed#Cancelled#60#40#0##"
            + "2#2#12-02-2026#09:15:02#GTD1001#NSE#INFY#EQ#BUY#100#1500.00#1490.00#1600.00#1595.00#Completed#Executed#0#60#40##", book);

        // With two rows per page, page 2 holds only the third row, and without reqheader the
        // answer starts with a bare "##".
        Assert.Equal("##3#3#12-03-2026#10:01:00#GTD1002#NSE#TCS#EQ#SELL#10#3900.00#0.00#0.00#0.00#Active#Open#10#0#0##",
            Get("DBIP=127.0.0.1&DBName=gtd&DBUID=gtd&DBPWD=gtd&cmd=1&uid=U1&pg=2&cnt=2"));

        // Checks that a password holding ';', sent URL-encoded as %3B, still logs in.
        Process.Start("mysql", "-e \"CREATE USER IF NOT EXISTS gtdsemicolon IDENTIFIED BY 'gtd;gtd'; GRANT ALL ON gtd.* TO gtdsemicolon\"").WaitForExit();
        Assert.StartsWith("##1#1#12-01-2026#11:30:00#GTD2001#",
            Get("DBIP=127.0.0.1&DBName=gtd&DBUID=gtdsemicolon&DBPWD=gtd%3Bgtd&cmd=1&uid=U2&pg=1&cnt=10"));

        // Raises the per-host limit so the 64 requests really overlap.
        ServicePointManager.DefaultConnectionLimit = 16;
        Task<string>[] answers = new Task<string>[64];
        for (int i = 0; i < answers.Length; i++)
        {
            answers[i] = new WebClient().DownloadStringTaskAsync(Page + Login + "cmd=1&uid=U2");
        }
        foreach (Task<string> answer in answers)
        {
            // Every concurrent answer must be U2's book, so no state may leak between requests.
            Assert.StartsWith("##1#1#12-01-2026#11:30:00#GTD2001#", answer.Result);
        }
    }

    [Fact]
    public void SummaryAndDetailOfOneOrder()
    {
        string summary = Get(Login + "cmd=2&oid=GTD1001");
        // cmd=2 lists every row of the order, with two more columns per row than the cmd=1 book.
        Assert.Equal("##2#1#12-01-2026#09:15:05#GTD1001#NX1#CO1#NSE#INFY#EQ#BUY#100#1500.00#1490.00#1600.00#1595.00#Completed#Cancelled#60#40#0##"
            + "2#2#12-02-2026#09:15:02#GTD1001#NX2#CO2#NSE#INFY#EQ#BUY#100#1500.00#1490.00#1600.00#1595.00#Completed#Executed#0#60#40##", summary);

        // The date picks the 12-02-2026 row, the Executed one, rather than the first.
        Assert.Equal("##1#1#U1#G1#NSE#M01#T01#EQ#Infosys Ltd#1594#INFY#EQ#0.00##LIMIT#BUY#100#0#60#1500.00#1490.00#1600.00#1595.00"
            + "#CLI#C100#NX2#CO2#12-02-2026 09:15:02#S01#buy on dip#CM#GTD#12-31-2026#Executed###",
            Get(Login + "cmd=3&oid=GTD1001&dt=12-02-2026"));
    }

    [Fact]
    public void CustomColumnAndRowSeparators()
    {
        // The custom separators replace '#' and '##' inside rows, while the leading "##" stays.
        Assert.Equal("##1|1|12-01-2026|11:30:00|GTD2001|BSE|RELIANCE|A|BUY|50|1250.00|0.00|0.00|0.00|Active|Open|50|0|0;",
            Get(Login + "cmd=1&uid=U2&colsep=|&rowsep=;"));
    }

    [Fact]
    public void NoMatchAnswersTheHeaderAloneAndFromWithoutToAnswersEmptyAndLogsTheError()
    {
        // No matching rows leaves only the leading "##".
        Assert.Equal("##", Get(Login + "cmd=1&uid=nobody"));

        int feLogLength = Log("FE").Length;
        // A from date without a to date gives an empty answer and logs an IndexOutOfRangeException
        // under Page_Load.
        Assert.Equal("", Get(Login + "cmd=1&uid=U1&from=12-01-2026"));
        Assert.Contains("Page_Load | System.IndexOutOfRangeException", Log("FE").Substring(feLogLength));
    }
}
