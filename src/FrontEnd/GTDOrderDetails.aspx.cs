/*
 * Serves GTD order data as delimited text on a first, non-postback request. Parameters come from
 * the query string as plain values, as a Base64 value in enct (type=1) or as a TDES-encrypted
 * value in enct (type=2), and are then copied into fields. Those fields build a connection string,
 * and cmd picks one of three stored procedures. The chosen column list shapes a new DataTable
 * filled from the first result table, which is written after a header string. Parameter logging
 * goes through MaskSecrets, and exceptions are logged rather than written to the response.
 */
using System;
using System.Data;           //Using System Data
using System.Configuration;  //Reading Configurations
using System.Web.Security;
using FT;
using Microsoft.Practices.EnterpriseLibrary.Data;            //Enterprise Library Data Base
using System.Collections.Specialized;                       //Collections Specialized For Name Value Collection
using FT.TradingBL;
using FT.GenericBL;
using System.Web.UI;

public partial class FrontEnd_GTDOrderDetails : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // Output is produced only on the initial request, so postbacks to this page write nothing
        // from here.
        if (!Page.IsPostBack)
        {
            GTDOrderDetails();
        }
    }
    int nLoginStatusCode = -1;
    /// <summary>
    /// The connection fields are filled from request parameters, not from configuration.
    /// </summary>
    private string DBIP = "";
    private string DBName = "";
    private string DBUID = "";
    private string DBPWD = "";
    private string DBDSNBit = "";
    private string reqheader = "";
    private string cmd = "";
    private string procli = "";
    private string gid = "";
    private string uid = "";
    private string mktseg = "";
    private string sFromDate = "";
    private string strFromDate = "";
    private string sToDate = "";
    private string strToDate = "";
    private string validity = "";
    private string pg = "";
    private string cnt = "";
    private string oid = "";
    private string dt = "";
    /// <summary>
    /// This default header is written when reqheader is not "1". colsep and rowsep are defaults
    /// that request parameters can replace before the table is formatted.
    /// </summary>
    string sHeaderString = "##";
    string colsep = "#";
    string rowsep = "##";
    private string strRes = string.Empty;
    /// <summary>
    /// The output table starts empty on each request, so row i added in the copy loop lines up with
    /// source row i.
    /// </summary>
    DataTable dtNew = new DataTable();
    string colSeq = "";
    /// <summary>
    /// Each pipe-separated name becomes a column of dtNew and must also exist in the first result
    /// table of the matching procedure.
    /// </summary>
    string colSeqCmdType1 = "TotalCount|Id|Date|Order Entry Time|GTD Order ID|Exchange|Symbol|Series|Buy/Sell|Total Quantity|Price|SLTriggerPrice|TargetPrice|TargetTriggerPrice|GTD Order Status|Status|Quantity Open|Quantity Executed|Prev Traded Quantity";
    string colSeqCmdType2 = "TotalCount|Id|Date|Order Entry Time|GTD Order ID|Exchange Order Number|Client Order Number|Exchange|Symbol|Series|Buy/Sell|Total Quantity|Price|SLTriggerPrice|TargetPrice|TargetTriggerPrice|GTD Order Status|Status|Quantity Open|Quantity Executed|Prev Traded Quantity";
    string colSeqCmdType3 = "TotalCount|Id|User Id|Group|Exchange|Member Id|Trader Id|Instrument Type|Instrument Name|Code|Symbol|Series|Strike Price|Option Type|Order Type|Buy/Sell|Total Quantity|Quantity Open|Quantity Executed|Price|SLTriggerPrice|TargetPrice|TargetTriggerPrice|PRO/CLI|Client|Exchange Order Number|Cli Order Number|Time|Settlor|User Remarks|Part Type|Validity|Good Till Date|Status|Reason";
    DataSet dsRes = new DataSet();
    NameValueCollection nvQS = new NameValueCollection();
    private static string strProduct = string.Empty;

    /// <summary>
    /// The values are copied into a fresh collection from ParseQueryString, so the caller's
    /// collection is left unchanged and ToString yields a URL-encoded query string. Only the DBPWD
    /// key is replaced; every other value is logged as given.
    /// </summary>
    private static string MaskSecrets(NameValueCollection values)
    {
        NameValueCollection masked = System.Web.HttpUtility.ParseQueryString(string.Empty);
        masked.Add(values);
        if (masked["DBPWD"] != null)
        {
            masked["DBPWD"] = "****";
        }
        return masked.ToString();
    }

    /// <summary>
    /// Returns true on every path: when a param key is present and nothing is done, on success, on
    /// no rows, and after a logged exception. The result cannot signal failure.
    /// </summary>
    public bool GTDOrderDetails()
    {
        if (Request.QueryString["param"] == null)
        {
            try
            {
                string queryStringType = Request.QueryString["type"];
                if (queryStringType == "1" || queryStringType == "2")
                {
                    if (Request.QueryString["enct"] != null)
                    {
                        string encryptedQueryString = Request.QueryString["enct"];
                        if (queryStringType == "1")
                        {
                            string strdecodedPara = string.Empty;
                            byte[] decodedPara = null;

                            try
                            {
                                // A malformed Base64 value is swallowed here and decodedPara stays
                                // null. strdecodedPara then stays empty, nvQS ends up an empty
                                // collection, and every field keeps its default.
                                decodedPara = Convert.FromBase64String(encryptedQueryString);

                            }
                            catch (Exception)
                            {

                            }

                            if (decodedPara != null)
                            {
                                // The bytes are read as ASCII, so any byte above 127 decodes to a
                                // question mark before parsing.
                                strdecodedPara = System.Text.Encoding.ASCII.GetString(decodedPara);
                            }
                            ErrorLog.WriteLog("GTDOrderDetails.aspx", "3.GTDOrderDetailsParameter", MaskSecrets(System.Web.HttpUtility.ParseQueryString(strdecodedPara)));
                            nvQS = System.Web.HttpUtility.ParseQueryString(strdecodedPara);

                        }
                        else if (queryStringType == "2")
                        {
                            // The decrypted text is parsed as a query string; the enct value and a
                            // configured key are the only inputs.
                            nvQS = System.Web.HttpUtility.ParseQueryString(CommonMethods.DecryptTDES(encryptedQueryString, ConfigManager.WAVE_API_KEY));
                            ErrorLog.WriteLog("GTDOrderDetails.aspx", "2.GTDOrderDetailsParameter", MaskSecrets(nvQS));

                        }
                    }
                    else
                    {

                        // Without enct, types 1 and 2 fall back to the plain query string, the
                        // same as any other type value.
                        nvQS = Request.QueryString;
                        ErrorLog.WriteLog("GTDOrderDetails.aspx", "1.Backworrd Compatible", MaskSecrets(nvQS));
                    }
                }
                else
                {
                    nvQS = Request.QueryString;
                    ErrorLog.WriteLog("GTDOrderDetails.aspx", "1.Backworrd Compatible", MaskSecrets(nvQS));
                }

                // Each key is optional. An absent key leaves the field at its empty or default
                // value, and present values are trimmed.
                if (nvQS["DBIP"] != null)
                {
                    DBIP = nvQS["DBIP"].Trim();
                }
                if (nvQS["DBName"] != null)
                {
                    DBName = nvQS["DBName"].Trim();
                }
                if (nvQS["DBUID"] != null)
                {
                    DBUID = nvQS["DBUID"].Trim();
                }
                if (nvQS["DBPWD"] != null)
                {
                    DBPWD = nvQS["DBPWD"].Trim();
                }
                if (nvQS["DBDSNBit"] != null)
                {
                    DBDSNBit = nvQS["DBDSNBit"].Trim();
                }
                if (nvQS["reqheader"] != null)
                {
                    reqheader = nvQS["reqheader"].Trim();
                }
                if (nvQS["cmd"] != null)
                {
                    cmd = nvQS["cmd"].Trim();
                }
                if (nvQS["procli"] != null)
                {
                    procli = nvQS["procli"].Trim();
                }
                if (nvQS["dt"] != null)
                {
                    dt = nvQS["dt"].Trim();
                }
                if (nvQS["gid"] != null)
                {
                    gid = nvQS["gid"].Trim();
                }
                if (nvQS["uid"] != null)
                {
                    uid = nvQS["uid"].Trim();
                }
                if (nvQS["mktseg"] != null)
                {
                    mktseg = nvQS["mktseg"].Trim();
                }
                if (nvQS["from"] != null)
                {
                    sFromDate = nvQS["from"].Trim();
                }
                if (nvQS["DBDSNBit"] != null)
                {
                    DBDSNBit = nvQS["DBDSNBit"].Trim();
                }
                if (nvQS["to"] != null)
                {
                    sToDate = nvQS["to"].Trim();
                }
                if (nvQS["pg"] != null)
                {
                    pg = nvQS["pg"].Trim();
                }

                if (nvQS["cnt"] != null)
                {
                    cnt = nvQS["cnt"].Trim();
                }
                if (nvQS["oid"] != null)
                {
                    oid = nvQS["oid"].Trim();
                }
                if (nvQS["colsep"] != null)
                {
                    colsep = nvQS["colsep"].Trim();
                }
                if (nvQS["rowsep"] != null)
                {
                    rowsep = nvQS["rowsep"].Trim();
                }

                strFromDate = sFromDate;
                strToDate = sToDate;

                // The three dash-separated parts are rejoined with slashes in the same order, e.g.
                // "aa-bb-cccc" becomes "aa/bb/cccc". The to date is converted only when from is
                // nonempty. A value with fewer than three parts throws IndexOutOfRangeException,
                // which the catch below logs.
                if (strFromDate.Length > 0)
                {
                    string strdd = strFromDate.Split('-')[1];
                    string strmm = strFromDate.Split('-')[0];
                    string stryyyy = strFromDate.Split('-')[2];
                    string strdd1 = strToDate.Split('-')[1];
                    string strmm1 = strToDate.Split('-')[0];
                    string stryyyy1 = strToDate.Split('-')[2];
                    strFromDate = strmm + "/" + strdd + "/" + stryyyy;
                    strToDate = strmm1 + "/" + strdd1 + "/" + stryyyy1;
                }

                // dt gets the same dash-to-slash rewrite and is passed only to the cmd 3
                // procedure.
                if (dt.Length > 0)
                {
                    string strdd = dt.Split('-')[1];
                    string strmm = dt.Split('-')[0];
                    string stryyyy = dt.Split('-')[2];
                    dt = strmm + "/" + strdd + "/" + stryyyy;
                }

                // The builder quotes values that contain separators such as semicolons, so each
                // request value stays within its own key.
                string strMemberConnString = new System.Data.Common.DbConnectionStringBuilder { { "Server", DBIP }, { "DataBase", DBName }, { "Uid", DBUID }, { "Pwd", DBPWD } }.ConnectionString;
                Database dbCM = DatabaseFactory.CreateDatabase(strMemberConnString, true);

                // cmd 1 passes the filter fields, the converted dates, validity and paging values.
                // cmd 2 and cmd 3 look up by oid, and cmd 3 also passes the converted dt.
                if (cmd == "1")
                {
                    colSeq = colSeqCmdType1;
                    dsRes = dbCM.ExecuteDataSet("stp_GTDOrderBook", procli, gid, uid, mktseg, strFromDate, strToDate, validity, pg, cnt);



                    if (reqheader == "1")
                    {
                        // Entries have the form name~letter~width, are separated by #, and end
                        // with ##. The names are display text only; matching uses colSeq.
                        sHeaderString = "Id~L~25#Date~L~140#Order Entry Time~L~120#GTT Order Id~L~150#Exchange~L~80#Symbol~L~80#Series~L~50#Buy/Sell~L~40#Total Quantity~L~100#Price~R~80#SL Trigger Price~R~80#Target Price~R~80#Target Trigger Price~R~80#GTT Order Status~L~100#Status~L~100#Quantity Open~L~50#Quantity Executed~L~50#Prev Traded Quantity~L~50##";
                    }
                }
                else if (cmd == "2")
                {
                    colSeq = colSeqCmdType2;
                    dsRes = dbCM.ExecuteDataSet("stp_GTDOrderSummery", oid, pg, cnt);
                    if (reqheader == "1")
                    {
                        sHeaderString = "Id~L~25#Date~L~140#Order Entry Time~L~120#GTT Order Id~L~150#Exchange Order Number~L~100#Cli Order Number~L~100#Exchange~L~80#Symbol~L~80#Series~L~50#Buy/Sell~L~40#Total Quantity~L~100#Price~R~80#SL Trigger Price~R~80#Target Price~R~80#Target Trigger Price~R~80#GTT Order Status~L~100#Status~L~100#Quantity Open~L~50#Quantity Executed~L~50#Prev Traded Quantity~L~50##";
                    }
                }
                else if (cmd == "3")
                {
                    colSeq = colSeqCmdType3;
                    dsRes = dbCM.ExecuteDataSet("stp_GTDOrderDetail", oid, dt, pg, cnt);
                    if (reqheader == "1")
                    {
                        sHeaderString = "Id~L~25#User Id~L~60#Group~L~50#Exchange~L~80#Member Id~L~80#Trader Id~L~80#Instrument Type~L~50#Instrument Name~L~80#Code~L~80#Symbol~L~80#Series~L~50#Strike Price~L~80#Option Type~L~80#Order Type~L~80#Buy/Sell~L~50#Total Quantity~L~50#Quantity Open~L~50#Quantity Executed~L~50#Price~L~100#SL Trigger Price~R~80#Target Price~R~80#Target Trigger Price~R~80#PRO/CLI~L~50#Client~L~80#Exchange Order Number~L~100#Cli Order Number~L~100#Time~L~140#Settlor~L~80#User Remarks~L~160#Part Type~L~80#Validity~L~80#GTT Date~L~140#Status~L~50#Reason~L~80##";
                    }
                }

                // When cmd matches none of the three values, colSeq is empty and Split yields one
                // empty element, so the Length > 1 check adds no columns.
                string[] colseqarray = colSeq.Trim().Split('|');

                if (colseqarray.Length > 1)
                {

                    for (int j = 0; j < colseqarray.Length; j++)
                    {
                        dtNew.Columns.Add(colseqarray[j].Trim());
                    }
                }

                // The header is written before the row check, so it appears even when no rows
                // follow.
                Response.Write(sHeaderString);
                // When cmd matches none of the three values, dsRes is the empty DataSet created at
                // construction and Tables[0] throws. The catch logs this after the header has
                // already been sent.
                if (dsRes != null && dsRes.Tables[0].Rows.Count > 0)
                {
                    for (int i = 0; i < dsRes.Tables[0].Rows.Count; i++)
                    {
                        // The row is added before it is filled so that dtNew.Rows[i] refers to it.
                        DataRow dr1 = dtNew.NewRow();

                        dtNew.Rows.Add(dr1);


                        for (int j = 0; j < colseqarray.Length; j++)
                        {
                            // Values are copied by column name. A name missing from the source
                            // table throws ArgumentException, so the response holds only the
                            // header.
                            dtNew.Rows[i][colseqarray[j].Trim()] = dsRes.Tables[0].Rows[i][colseqarray[j].Trim()];
                        }
                    }
                    // The separators chosen above, default or requested, are passed to the
                    // formatter along with the filled table.
                    strRes = FT.FECommonMethod.ProcessDataTable(dtNew, colsep, rowsep);
                    Response.Write(strRes);
                    
                    return true;
                }
                else
                {
                    // In this branch the response holds only the header written earlier.
                    strRes = "No record found";
                   
                }
            }
            catch (Exception ex)
            {
                // Failures in decoding, date splitting, the database call or column copying all
                // end here. They are logged under the page name, and the response keeps whatever
                // was already written.
                FT.LogWriter.WriteLog("GTDOrderDetails.aspx", "Page_Load", ex.ToString(), "FE");
            }
        }
        return true;
    }
}
