/*
 * Serves a pop-up page that manages reward points for the member code given in the query string.
 * It can merge the points of other member rows into a chosen owner member, or add or subtract
 * points with a reason. Page_Load sets the labels for the session language and opens the shared
 * connection. On first load it also fills the owner dropdown and shows the current total; picking
 * an owner then binds the grid of rows that can be merged. Both buttons write through the same
 * connection, which OnUnload closes, and report back by registering a startup script that shows an
 * alert and may reload the opener and close the window.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using MySql.Data.MySqlClient;
using POSMySQL.POSControl;
using POSDBSQLFront;
using pRoMiSeUtil;

public partial class MemberMergpoint : System.Web.UI.Page
{
    /// <summary>
    /// Replaced by EstablishConnection in Page_Load on every request; every query and handler below
    /// shares this one connection until OnUnload closes it.
    /// </summary>
    MySqlConnection objConn = new MySqlConnection();
    CDBUtil objDB = new CDBUtil();
    /// <summary>
    /// Holds the result of the last member list query; like all these fields it starts fresh on
    /// each request, because the page object is rebuilt for every request.
    /// </summary>
    DataTable dtMember = new DataTable();
    public DateTime tempDate;
    /// <summary>
    /// The JavaScript to run on the client; Page_Load registers script and scriptPoint together,
    /// while the handlers register one of them.
    /// </summary>
    public string script;
    public string scriptPoint;
    public string MemCode;
    /// <summary>
    /// The raw query-string code, which may still carry the "_DUP" suffix; bntAddpoint_Click looks
    /// members up by this exact value.
    /// </summary>
    public string txtMemcode;
    public string Mempoint = "";
    /// <summary>
    /// Starts at 0 on each request, so the += in bntAddpoint_Click in effect assigns the new total.
    /// </summary>
    public long totalPointAfterUpdate;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Fixes the culture to en-US so Convert.ToDateTime in gvReport_RowDataBound and the
        // double-to-text conversion in the merge SQL always use en-US formats, with '.' as the
        // decimal point.
        System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");

        // Sessions with no language default to 2; every handler reads LangID again to choose its
        // message texts.
        if (Session["LangID"] == null)
        {
            Session["LangID"] = 2;
        }
        int lang = Convert.ToInt32(Session["LangID"]);
        setTheme(lang);

        objConn = objDB.EstablishConnection();

        // A missing code becomes empty, so the Replace calls below never run on null.
        txtMemcode = Request.QueryString["MemberCode"] ?? "";

        // The visible field gets the code without "_DUP", while txtMemberCode2 keeps the raw
        // value; for example, "A100_DUP" gives "A100" and "A100_DUP".
        txtMemberCode.Value = txtMemcode.Replace("_DUP",""); 
        
        txtMemberCode2.Value = txtMemcode; 
        
        // Only the first request loads the dropdown and the point total; on postbacks the dropdown
        // items and selection come from the posted page state.
        if (!IsPostBack)
        {

            // With no code there is nothing to manage, so the only startup script closes the
            // window.
            if (Request.QueryString["MemberCode"] == null)
            {
                script = "window.close();";
            }
            else
            {
                MemCode = Request.QueryString["MemberCode"];
                getDataMember(MemCode);
                getPointMember(MemCode);
            }
            // On the close branch scriptPoint is null, and on the other branch script is null; C#
            // string concatenation treats null as empty, so only the set part is sent. Every
            // registration on this page uses the key "script_ref_name".
            ScriptManager.RegisterStartupScript(this, this.GetType(), "script_ref_name", script + scriptPoint, true);

        }
    }

    /// <summary>
    /// Language 2 gets its own texts and any other value gets English. The grid column indexes must
    /// match the markup: column 1 holds the member id read by ckMemberMergePoint, and column 6
    /// holds the expiry date formatted in gvReport_RowDataBound.
    /// </summary>
    protected void setTheme(int lang)
    {
        if (lang == 2)
        {
            lbHeader.Text = "ระบบจัดการแต้มสมาชิก";
            Label1.Text = "จัดการแต้ม สมาชิก";
            Label2.Text = "ปรับปรุงแต้ม สมาชิก";
            Label3.Text = "รหัสมาชิก";
            Label4.Text = "แต้ม";
            Label5.Text = "สมาชิก ผู้ถือครอง";
            gvReport.Columns[2].HeaderText = "รหัสสมาชิก";
            gvReport.Columns[3].HeaderText = "กลุ่มสมาชิก";
            gvReport.Columns[4].HeaderText = "รายชื่อ - สกุล";
            gvReport.Columns[5].HeaderText = "แต้มสะสม";
            gvReport.Columns[6].HeaderText = "วันหมดอายุ";
            bntMergePoint.Text = "รวมแต้ม";

            Label6.Text = "รหัสมาชิก";
            Label7.Text = "แต้มปัจจุบัน";
            Label8.Text = "เพิ่ม/ลดแต้มสะสม";
            lblAddPointReason.Text = "เหตุผล";
            bntAddpoint.Text = "ปรับปรุง";

        }
        else
        {
            lbHeader.Text = "Member Point Management";
            Label1.Text = "Manage Member Point";
            Label2.Text = "Edit Member Point";
            Label3.Text = "Member Code";
            Label4.Text = "Point";
            Label5.Text = "Owner Member";
            gvReport.Columns[2].HeaderText = "Member Code";
            gvReport.Columns[3].HeaderText = "Member Group";
            gvReport.Columns[4].HeaderText = "Member Name";
            gvReport.Columns[5].HeaderText = "Total Point";
            gvReport.Columns[6].HeaderText = "Expire Date";
            bntMergePoint.Text = "Merge Point";

            Label6.Text = "Member Code";
            Label7.Text = "Current Point";
            Label8.Text = "Add/ Reduce Point";
            lblAddPointReason.Text = "Reason";
            bntAddpoint.Text = "Edit";
        }

    }

    /// <summary>
    /// Binds MemberID as the value and NameMember as the text, then inserts "Please choose" at
    /// index 0 with value "0". Both handlers treat "0" as meaning no owner has been chosen.
    /// </summary>
    private void InitDdlMembers(DataTable dt)
    {
        DdlMemberName.DataSource = dt;
        DdlMemberName.DataValueField = "MemberID";
        DdlMemberName.DataTextField = "NameMember";
        DdlMemberName.DataBind();
        DdlMemberName.Items.Insert(0, "Please choose");
        DdlMemberName.Items[0].Value = "0";
    }

    /// <summary>
    /// Looks up undeleted members whose code equals the raw code, including any "_DUP" suffix. Only
    /// an exact single match shows a total in txtPoint2; zero or several matches leave scriptPoint
    /// null, so no total is shown.
    /// </summary>
    private void getPointMember(string MemCode)
    {
        string strSQL = "select * from members where deleted=0 and membercode = '" + MySqlHelper.EscapeString(MemCode) + "'";

        DataTable table = objDB.List(strSQL, objConn);
        int langid = Convert.ToInt32(Session["LangID"]);
        int mempoint=0;
        
        if (table.Rows.Count == 1)
        {
            
            // Column 0 of the members row is used as the member id.
            strSQL = "select * from rewardpointsummary where memberid = '" + table.Rows[0][0] + "'";
            DataTable dt = objDB.List(strSQL, objConn);
            // A member with no summary row gets one built from its history, so the first view of a
            // member creates that row.
            if (dt.Rows.Count == 0) 
            {
                mempoint = AutoCreateRewardPointSummaryFromRewardPointHistory(table.Rows[0][0].ToString());
            }
            else 
            {
                mempoint = Convert.ToInt32(dt.Rows[0]["TotalPoint"]);
            }
            if (langid == 2)
            {
                scriptPoint = "document.getElementById(\"txtPoint2\").value = '" + mempoint.ToString() + " แต้ม'; ";
            }
            else
            {
                scriptPoint = "document.getElementById(\"txtPoint2\").value = '" + mempoint.ToString() + " Point'; ";
            }
        }
    }

    /// <summary>
    /// Fills the owner dropdown with activated, undeleted members whose code equals the code with
    /// "_DUP" removed. NameMember is built as "id - first last", for example "12 - First Last".
    /// </summary>
    private void getDataMember(string MemCode)
    {
        string strWhere = " and membercode = '" + MySqlHelper.EscapeString(MemCode.Replace("_DUP", "")) + "'";
        
        string strSQL = "select t1.*";
        strSQL = strSQL + " ,concat(concat(concat(concat(cast(t1.MemberID as char),' - '),trim(MemberFirstName)),' '),trim(MemberLastName)) NameMember \r\n";
        strSQL = strSQL + " from members t1 \r\n";
        strSQL = strSQL + " left join rewardpointsummary t2 on t1.MemberID = t2.MemberID \r\n";
        strSQL = strSQL + " where t1.Activated='1' ";
        strSQL = strSQL + " and t1.deleted = '0' \r\n";
        strSQL = strSQL + strWhere;
        strSQL = strSQL + " order by NameMember";

        dtMember = objDB.List(strSQL, objConn);

        InitDdlMembers(dtMember);
        // Puts back the raw code, suffix included, which is what getPointMember used.
        txtMemcode = MemCode;

    }

    #region memberMergePoint
    /// <summary>
    /// เชคสมาชิกที่เลือกเพื่อยุบรวม
    /// </summary>
    /// <returns></returns>
    private ArrayList ckMemberMergePoint()
    {
        // Only the rows on the current grid page are in gvReport.Rows, so only checked boxes on
        // that page are collected. The member id from cell 1 is escaped here because it is later
        // placed inside quoted IN lists.
        ArrayList arr = new ArrayList();
        foreach (GridViewRow row in gvReport.Rows)
        {
            CheckBox ckbox = (CheckBox)row.FindControl("ckID");
            if (ckbox.Checked)
            {
                arr.Add(MySqlHelper.EscapeString(row.Cells[1].Text));
            }
        }
        return arr;
    }

    /// <summary>
    /// Runs only when an owner is chosen, at least one row is checked, and at least one checked
    /// member has a summary row. The new owner total is the owner's own total plus each checked
    /// member's total. For example, an owner with 100 and checked members with 30 and 20 ends with
    /// 150. The checked members are then deactivated and their summaries, redemptions and history
    /// are moved to the owner or removed.
    /// </summary>
    protected void bntMergePoint_Click(object sender, EventArgs e)
    {
        int langid = Convert.ToInt32(Session["LangID"]);
        if (DdlMemberName.SelectedItem.Value != "0")
        {
            //*ขั้นตอน*//
            //หาสมาชิกที่ต้องการรวมแต้ม
            //หาว่าสมาชิกแต่ละคนมีแต้ม คย
            //รวมแต้ม = แต้มคนที่ 1 + แต้มคนที่ 2 +...
            //update แต้มเข้า สมาชิก

            ArrayList arr = ckMemberMergePoint();
            string strSQL = "";
            if (arr.Count > 0)
            {
                //หาสมาชิกและแต้มที่เลือกมาเพื่อรวมหาแต้ม
                strSQL = "select * from rewardpointsummary where memberid in (";
                for (int i = 0; i < arr.Count; i++)
                {
                    if (i == 0)
                    {
                        strSQL = strSQL + "'" + arr[i].ToString() + "'";
                    }
                    else
                    {
                        strSQL = strSQL + ",'" + arr[i].ToString() + "'";
                    }
                }
                strSQL = strSQL + ") ";
                DataTable table = objDB.List(strSQL, objConn);

                // If none of the checked members has a summary row, nothing is changed and only
                // the no-point alert is shown.
                if (table.Rows.Count > 0)
                {
                    //รวมแต้ม
                    double totalPoint = 0.00;

                    //หาสมาชิก
                    strSQL = "select * from rewardpointsummary where memberid = '" + MySqlHelper.EscapeString(DdlMemberName.SelectedItem.Value) + "'";
                    DataTable table2 = objDB.List(strSQL, objConn);

                    //หาแต้มสมาชิก
                    try
                    {
                        // An owner without a summary row has no Rows[0], so the index throws and
                        // the catch starts the sum at 0.
                        totalPoint = Convert.ToDouble(table2.Rows[0]["TotalPoint"]);
                    }
                    catch (Exception ex)
                    {
                        totalPoint = 0;
                    }

                    // Checked members without a summary row add nothing, because they have no row
                    // in table.
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        totalPoint = totalPoint + Convert.ToDouble(table.Rows[i]["TotalPoint"]);
                    }
                    //ลบแต้มสมาชิกเก่า
                    try
                    {
                        // Delete-then-insert gives the owner exactly one summary row holding the
                        // sum, whether or not a row existed before.
                        strSQL = "delete from rewardpointsummary where memberid = '" + MySqlHelper.EscapeString(DdlMemberName.SelectedItem.Value) + "'";
                        objDB.sqlExecute(strSQL, objConn);

                        strSQL = "insert into rewardpointsummary (memberid,TotalPoint,updatedate)values(";
                        strSQL = strSQL + "'" + MySqlHelper.EscapeString(DdlMemberName.SelectedItem.Value) + "'," ;
                        // totalPoint is a double written as text under the en-US culture set in
                        // Page_Load, so a fraction would use '.'.
                        strSQL = strSQL + "'" + totalPoint + "'," ;
                        strSQL = strSQL + "now());";
                        objDB.sqlExecute(strSQL, objConn);
                        
                        //ลบสมาชิกเก่า และ ลบแต้มสมาชิกเก่า
                        strSQL = " update members set Activated = '0' ,updatedate=now(), Deleted = '1' where memberid in (";
                        for (int i = 0; i < arr.Count; i++)
                        {
                            if (i == 0)
                            {
                                strSQL = strSQL + "'" + arr[i].ToString() + "'";
                            }
                            else
                            {
                                strSQL = strSQL + ",'" + arr[i].ToString() + "'";
                            }
                        }
                        strSQL = strSQL + ") ;";

                        objDB.sqlExecute(strSQL, objConn);

                        //delete rewardpointsummary
                        strSQL = " delete from rewardpointsummary where memberid in (";
                        for (int i = 0; i < arr.Count; i++)
                        {
                            if (i == 0)
                            {
                                strSQL = strSQL + "'" + arr[i].ToString() + "'";
                            }
                            else
                            {
                                strSQL = strSQL + ",'" + arr[i].ToString() + "'";
                            }
                        }
                        strSQL = strSQL + ") ;";
                        objDB.sqlExecute(strSQL, objConn);

                        //หาตาราง อื่นๆที่ memberid สัมพันธ์ นำแทน 
                        //update redeempointordertransaction
                        strSQL = "update redeempointordertransaction set memberid = '" + MySqlHelper.EscapeString(DdlMemberName.SelectedItem.Value) + "',updatedate = now() where memberid in (";
                        for (int i = 0; i < arr.Count; i++)
                        {
                            if (i == 0)
                            {
                                strSQL = strSQL + "'" + arr[i].ToString() + "'";
                            }
                            else
                            {
                                strSQL = strSQL + ",'" + arr[i].ToString() + "'";
                            }
                        }
                        strSQL = strSQL + ") ;";
                        objDB.sqlExecute(strSQL, objConn);

                        //rewardpointhistory
                        strSQL = "update rewardpointhistory set memberid = '" + MySqlHelper.EscapeString(DdlMemberName.SelectedItem.Value) + "' where memberid in (";
                        for (int i = 0; i < arr.Count; i++)
                        {
                            if (i == 0)
                            {
                                strSQL = strSQL + "'" + arr[i].ToString() + "'";
                            }
                            else
                            {
                                strSQL = strSQL + ",'" + arr[i].ToString() + "'";
                            }
                        }
                        strSQL = strSQL + ") ;";
                        objDB.sqlExecute(strSQL, objConn);

                        //ผ่าน เสร็จ
                        if (langid == 2)
                        {
                            // The owner text is JavaScript-encoded before going into the alert; on
                            // success the opener is reloaded and the pop-up closes.
                            script = "alert('รวมแต้มได้ " + totalPoint + " แต้ม ให้กับ " + HttpUtility.JavaScriptStringEncode(DdlMemberName.SelectedItem.Text) + "');window.opener.location.reload();window.close();";
                        }
                        else
                        {
                            script = "alert('Merge Point " + totalPoint + " Point for " + HttpUtility.JavaScriptStringEncode(DdlMemberName.SelectedItem.Text) + "');window.opener.location.reload();window.close();";
                        }

                    }
                    catch (Exception ex)
                    {
                        if (langid == 2)
                        {
                            // Apostrophes are removed from the message so it cannot end the
                            // single-quoted alert text early.
                            script = "alert('ไม่สามารถรวมแต้มได้ เนื่องจาก" + ex.Message.Replace("'", "") + "');";
                        }
                        else
                        {
                            script = "alert('Error " + ex.Message.Replace("'", "") + "');";
                        }
                    }

                }
                else
                {
                    if (langid == 2)
                    {
                        script = "alert('สมาชิกที่เลือกเพื่อรวมแต้ม ไม่มีแต้ม');";
                    }
                    else
                    {
                        script = "alert('Member has no point.');";
                    }
                }
            }
            else
            {
                if (langid == 2)
                {
                    script = "alert('กรุณาเลือกสมาชิก หรือ ไม่มีสมาชิก ที่สามารถรวมแต้มได้');";
                }
                else
                {
                    script = "alert('Please select member or no member for merge point.');";

                }
            }

        }
        else
        {
            if (langid == 2)
            {
                script = "alert('กรุณาเลือกรายการ สมาชิก ผู้ถือครอง');";
            }
            else
            {
                script = "alert('Please select owner member.');";

            }
        }
        // Registers whichever message the branches above set.
        ScriptManager.RegisterStartupScript(this, this.GetType(), "script_ref_name", script, true);
    }
    #endregion

    /// <summary>
    /// Paging runs the dropdown handler again, which re-queries and rebinds the grid for the new
    /// page.
    /// </summary>
    protected void gvReport_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        gvReport.PageIndex = e.NewPageIndex;
        DdlMemberName_SelectedIndexChanged(sender, e);
    }

    /// <summary>
    /// Adds hover highlighting. A non-empty expiry cell is parsed under en-US and shown as
    /// two-digit day, two-digit month and four-digit year. Cells with "-" or "&amp;nbsp;" (the text
    /// of an empty bound cell) are left as they are.
    /// </summary>
    protected void gvReport_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            e.Row.Attributes.Add("onmouseover", "currentcolor=this.style.backgroundColor;this.style.backgroundColor='#CCCCCC'");
            e.Row.Attributes.Add("onmouseout", "this.style.backgroundColor=currentcolor");
            
            if (e.Row.Cells[6].Text != "-" && e.Row.Cells[6].Text != "&nbsp;")
            {
                tempDate = Convert.ToDateTime(e.Row.Cells[6].Text);
                e.Row.Cells[6].Text = tempDate.ToString("dd-MM-yyyy");  
                
            }
        }
    }

    /// <summary>
    /// The grid lists undeleted members whose code equals the raw query-string code and whose id is
    /// not the chosen owner's. The inner join to membergroup leaves out members with no matching
    /// group. The dropdown uses the code without "_DUP" and the grid uses the raw code, so
    /// "A100_DUP" offers "A100" owners and lists "A100_DUP" rows for merging. The owner's current
    /// total, or 0 if there is no summary row, is then written into txtPoint.
    /// </summary>
    protected void DdlMemberName_SelectedIndexChanged(object sender, EventArgs e)
    {
        int langid = Convert.ToInt32(Session["LangID"]);
        if (DdlMemberName.SelectedItem.Value != "0")
        {
            string strWhere = " and membercode = '" + MySqlHelper.EscapeString(Request.QueryString["MemberCode"]) + "'";

            string strSQL = "select t1.* \r\n";
            strSQL = strSQL + " ,t3.MemberGroupName,TotalPoint,concat(concat(trim(MemberFirstName),' '),trim(MemberLastName)) NameMember \r\n";
            strSQL = strSQL + " from members t1 \r\n";
            strSQL = strSQL + " left join rewardpointsummary t2 on t1.MemberID = t2.MemberID \r\n";
            strSQL = strSQL + " inner join membergroup t3 on t1.MemberGroupID = t3.MemberGroupID \r\n";
            strSQL = strSQL + " where 1=1 \r\n";
            strSQL = strSQL + " and t1.deleted = 0";
            strSQL = strSQL + strWhere;
            strSQL = strSQL + " and t1.memberid not in ('" + MySqlHelper.EscapeString(DdlMemberName.SelectedItem.Value) + "') " + "\r\n";
            strSQL = strSQL + " order by NameMember";

            dtMember = objDB.List(strSQL, objConn);

            gvReport.DataSource = dtMember;
            gvReport.DataBind();

            if (DdlMemberName.SelectedItem.Value != "0")
            {
                strSQL = "select * from rewardpointsummary where memberid = '" + MySqlHelper.EscapeString(DdlMemberName.SelectedItem.Value) + "'";
                DataTable dt = objDB.List(strSQL, objConn);
                if (dt.Rows.Count > 0)
                {
                    if (langid == 2)
                    {
                        // TotalPoint is shown as a whole number through Convert.ToInt64.
                        scriptPoint = "document.getElementById(\"txtPoint\").value = '" + Convert.ToInt64(dt.Rows[0]["TotalPoint"]).ToString() + " แต้ม'; ";
                    }
                    else
                    {
                        scriptPoint = "document.getElementById(\"txtPoint\").value = '" + Convert.ToInt64(dt.Rows[0]["TotalPoint"]).ToString() + " Point'; ";
                    }
                }
                else
                {
                    if (langid == 2)
                    {
                        scriptPoint = "document.getElementById(\"txtPoint\").value = '0 แต้ม'; ";
                    }
                    else
                    {
                        scriptPoint = "document.getElementById(\"txtPoint\").value = '0 Point'; ";
                    }
                }

            }

            ScriptManager.RegisterStartupScript(this, this.GetType(), "script_ref_name", scriptPoint, true);
        }


        else
        {
            // Choosing "Please choose" empties the grid, so there is nothing left to check.
            gvReport.DataSource = null;
            gvReport.DataBind();
        }
    }

    /// <summary>
    /// Closes the shared connection after page processing, once all handlers have used it.
    /// </summary>
    protected override void OnUnload(EventArgs e)
    {
        base.OnUnload(e);
        objConn.Close();
    }
    /// <summary>
    /// Accepts the change only for exactly one undeleted member with the raw code, a whole-number
    /// amount and a non-blank reason; the first check that fails sets the alert. The new total is
    /// the current summary total plus the amount, or the amount alone when there is no summary row.
    /// For example, 120 plus "-20" gives 100; negative amounts pass, because int.TryParse accepts a
    /// leading minus sign.
    /// </summary>
    protected void bntAddpoint_Click(object sender, EventArgs e)
    {
        try
        {
            bool flag = false;
            string strSQL = "";
            int langid = Convert.ToInt32(Session["LangID"]);
            strSQL = "select * from members where deleted=0 and membercode = '" + MySqlHelper.EscapeString(txtMemcode) + "'";
            DataTable dtMem = objDB.List(strSQL, objConn);
            // The lookup succeeded, so flag starts true and any failing check below clears it.
            flag = true;
            if (dtMem.Rows.Count > 1)
            {
                if (langid == 2)
                {
                    script = "alert('ไม่สามารถทำรายการได้ เนี่องจากมีค้นหา member " + HttpUtility.JavaScriptStringEncode(txtMemcode) + " ได้มากกว่าหนึ่งรายการ กรุณาทำการรวมแต้มก่อน');";
                }
                else
                {
                    script = "alert('Error because search member : " + HttpUtility.JavaScriptStringEncode(txtMemcode) + " more than 1 transaction.Please merge point before.');";
                }
                flag = false;
            }
            else if (dtMem.Rows.Count == 0)
            {
                if (langid == 2)
                {
                    script = "alert('ไม่สามารถทำรายการได้ เนี่องจากไม่พบสมาชิกที่ใช้รหัสนี้');";
                }
                else
                {
                    script = "alert('Error because this member is not found.');";
                }
                flag = false;
            }
            else if (!ckInteger(txtAddpoint.Value))
            {
                if (langid == 2)
                {
                    script = "alert('กรุณาระบุจำนวนเป็นตัวเลข');";
                }
                else
                {
                    script = "alert('Please insert numeric.');";
                }
                flag = false;
            }
            else if (txtAddPointReason.Value.Trim() == "")
            {
                if (langid == 2)
                {
                    script = "alert('กรุณาระบุใส่เหตุผลของการแก้ไขก่อน');";
                }
                else
                {
                    script = "alert('Please insert reason for adjust.');";
                }
                flag = false;
            }
            if (flag)
            {
                // Reads the id column as "Memberid"; DataRow name lookup falls back to a
                // case-insensitive match, so this finds the MemberID column.
                strSQL = "select * from rewardpointsummary where memberid = '" + dtMem.Rows[0]["Memberid"].ToString() + "'";
                DataTable dt2 = objDB.List(strSQL, objConn);
                if (dt2.Rows.Count > 0)
                {
                    // totalPointAfterUpdate is 0 here, so this equals the amount plus the stored
                    // total.
                    totalPointAfterUpdate = totalPointAfterUpdate + Convert.ToInt64(txtAddpoint.Value) + Convert.ToInt64(dt2.Rows[0]["TotalPoint"]);

                }
                else
                {
                    totalPointAfterUpdate = totalPointAfterUpdate + Convert.ToInt64(txtAddpoint.Value);

                }
                // ManagementPointAdjust returns true or throws, and a throw lands in the catch
                // below, so the success alert shows whenever no exception occurs.
                bool bPointAdjust = ManagementPointAdjust(totalPointAfterUpdate, Convert.ToInt64(txtAddpoint.Value), dtMem.Rows[0]["Memberid"].ToString(), txtAddPointReason.Value);
                if (bPointAdjust)
                {
                    if (langid == 2)
                    {
                        script = "alert('ทำรายการเรียบร้อย แต้มที่ทำการเพิ่ม " + txtAddpoint.Value + " แต้ม');window.opener.location.reload();window.close();";
                    }
                    else
                    {
                        script = "alert('Success. Addition Point is " + txtAddpoint.Value + " Point.');window.opener.location.reload();window.close();";
                    }
                }
            }
            ScriptManager.RegisterStartupScript(this, this.GetType(), "script_ref_name", script, true);
        }
        catch (Exception er)
        {
            // The exception text is JavaScript-encoded so quotes in it cannot break the alert
            // script.
            script = "alert('Error " + HttpUtility.JavaScriptStringEncode(er.Message) + "');";
            ScriptManager.RegisterStartupScript(this, this.GetType(), "script_ref_name", script, true);
        }
    }
    /// <summary>
    /// Returns whether the text parses as an Int32. For example, "15" and "-7" give true, while
    /// "1.5", "" and values beyond the Int32 range give false. The caller then converts the same
    /// text with Convert.ToInt64.
    /// </summary>
    private bool ckInteger(string strInt)
    {
        bool status = false;
        int langid = Convert.ToInt32(Session["LangID"]);
        try
        {
            int num = 0;
            status = int.TryParse(strInt, out num);
        }
        catch (Exception err)
        {
            if (langid == 2)
            {
                script = "alert('กรุณาใส่เฉพาะตัวเลข  " + strInt + " ไม่สามารถใส่ได้');";
            }
            else
            {
                script = "alert('Only numeric. " + strInt + " Cannot insert data.');";
            }
            ScriptManager.RegisterStartupScript(this, this.GetType(), "script_ref_name", script, true);
        }


        return status;
    }

    /// <summary>
    /// Records one history row with PointType 5. PreviousPoint is the new total minus the
    /// adjustment, and the TotalPoint column holds the adjustment itself, not the balance. The
    /// summary row is then set to the new total. For example, a new total of 100 with an adjustment
    /// of -20 stores PreviousPoint 120 and TotalPoint -20.
    /// </summary>
    private bool ManagementPointAdjust(long totalPointAfterUpdate, long adjustPoint, string memberID, string editReason)
    {
        bool pointAdjust = false;
        string sql = "select max(historyid) as MaxID from rewardpointhistory";

        int staffID=0;

        // Staff id is 0 when the session has none; TryParse also leaves 0 when the stored value
        // does not parse.
        if (Session["Staffid"] == null)
        {
            staffID = 0;
        }
        else
        {
            int.TryParse(Session["Staffid"].ToString(), out staffID);
        }
        

        long previousPoint = totalPointAfterUpdate - adjustPoint;
        // The reason goes through ReplaceSuitableStringForSQL before being placed inside quotes in
        // the insert.
        string reason = pRoMiSeUtil.pRoMiSeUtil.ReplaceSuitableStringForSQL(editReason);
        // One timestamp is used for PointDate, HistoryDateTime, InsertAtHQDateTime and UpdateDate,
        // so they all agree.
        DateTime currentdt = POSUtilSQL.GetServerCurrentDateTime(objDB, objConn);
        string strPointDate = pRoMiSeUtil.pRoMiSeUtil.FormatDateForMySQL(currentdt);
        string strDateTime = pRoMiSeUtil.pRoMiSeUtil.FormatDateTimeForMySQL(currentdt);

        try
        {
            // HistoryID is a new GUID. The formatted dates and memberID are joined in without
            // quotes, so the statement depends on the helpers' output and the id already being
            // valid SQL text.
            sql = "insert into rewardpointhistory(HistoryID, HistoryComputerID, TransactionID, ComputerID, PointType, ShopID, ShopCode, ShopName, PointDate,PreviousPoint, TotalPoint, MemberID, StaffID, HistoryDateTime, InsertAtHQDateTime, Reason, AlreadyExportToHQ) Values('" + Guid.NewGuid() + "', 0 , 0 ,0 , 5, 0, '', '', " + strPointDate + ", " + previousPoint.ToString() + ", " + adjustPoint.ToString() + ", " + memberID + ", " + staffID + ", " + strDateTime + ", " + strDateTime + ", '" + reason + "', 0) ";
            objDB.sqlExecute(sql, objConn);
            sql = " update RewardPointSummary Set TotalPoint = '" + totalPointAfterUpdate + "' , UpdateDate = " + strDateTime + " Where MemberID = " + memberID + " ";
            objDB.sqlExecute(sql, objConn);
            pointAdjust = true;
        }
        catch (Exception er)
        {
            // The failing SQL is logged through InsertErrorDetail, then the exception is rethrown
            // to bntAddpoint_Click, which shows its message.
            POSUtilSQL.InsertErrorDetail(objDB, objConn, sql);
            throw er;
        }


        return pointAdjust;

    }
    /// <summary>
    /// Sums the history TotalPoint values for the member, which hold each entry's change (as
    /// written by ManagementPointAdjust), inserts a summary row with that sum, and returns it. For
    /// example, entries of 50, -20 and 30 give 60.
    /// </summary>
    private int AutoCreateRewardPointSummaryFromRewardPointHistory(string memberID)
    {
        string sql = "Select Sum(TotalPoint) as TotalPoint From RewardPointHistory Where MemberID = " + memberID;

        DataTable dtTotalPoint = objDB.List(sql,objConn);
        int totalPoint=0;
        // A member with no history gets a NULL sum, and an empty result also becomes 0, so a
        // summary row of 0 is still inserted.
        if (dtTotalPoint.Rows.Count == 0)
            totalPoint = 0;
        else if (dtTotalPoint.Rows[0]["TotalPoint"] == System.DBNull.Value)
            totalPoint = 0;
        else
            totalPoint = Convert.ToInt32(dtTotalPoint.Rows[0]["TotalPoint"]);
        
        string strDateTime = pRoMiSeUtil.pRoMiSeUtil.FormatDateTimeForMySQL(POSUtilSQL.GetServerCurrentDateTime(objDB, objConn));
        
        sql = " Insert INTO RewardPointSummary(MemberID, TotalPoint, UpdateDate) VALUES(" + 
               memberID + ", "+totalPoint.ToString()+", "+strDateTime +")";
        objDB.sqlExecute(sql, objConn);
        return totalPoint;

    }
}
