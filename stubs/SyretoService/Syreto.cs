// Stand-in for the Syreto web service. It offers the six web methods the program calls and keeps
// its data in the XML data file that SyretoStore reads and writes.
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.Services;

namespace WelsaLio.SyretoService.Asmx
{
  /// <summary>
  /// Caller's credentials. The stand-in accepts any value, null included.
  /// </summary>
  public class Auth
  {
    public string UserId;
    public string Password;
  }

  [WebService(Namespace = "http://tempuri.org/")]
  [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
  public class Syreto : WebService
  {
    /// <summary>
    /// The orders not yet flagged as downloaded, in file order.
    /// </summary>
    [WebMethod]
    public DataTable GetXlsxHdData(Auth auth)
    {
      return SyretoStore.Read(ds => SyretoStore.Copy(ds.Tables["dtXlsxHd"], "dsSyreTo.xsd", r => !(bool)r["SNDFLG"]));
    }

    /// <summary>
    /// The delivery lines of one order, in file order.
    /// </summary>
    [WebMethod]
    public DataTable GetXlsxDtData(Auth auth, string CDHANO)
    {
      return SyretoStore.Read(ds => SyretoStore.Copy(ds.Tables["dtXlsxDt"], "dsPrj.xsd", r => (string)r["CDHANO"] == CDHANO));
    }

    /// <summary>
    /// The TD rows of one order (none or one in the seed).
    /// </summary>
    [WebMethod]
    public DataTable GetXlsxTdData(Auth auth, string CDHANO)
    {
      return SyretoStore.Read(ds => SyretoStore.Copy(ds.Tables["dtXlsxTd"], "dsPrj.xsd", r => (string)r["CDHANO"] == CDHANO));
    }

    /// <summary>
    /// Issues the next batch number.
    /// </summary>
    [WebMethod]
    public int GetNo(Auth auth)
    {
      return SyretoStore.Write(ds =>
      {
        DataRow r = ds.Tables["Numbering"].Rows[0];
        int no = (int)r["LASTNO"] + 1;
        r["LASTNO"] = no;
        return no;
      });
    }

    /// <summary>
    /// Flags the given orders as downloaded with batch number SNDNO.
    /// </summary>
    [WebMethod]
    public void SetSendFlg(Auth auth, string[] CDHANO, int SNDNO)
    {
      SyretoStore.Write(ds =>
      {
        List<string> keys = new List<string>(CDHANO ?? new string[0]);
        foreach (DataRow r in ds.Tables["dtXlsxHd"].Rows)
        {
          if (!keys.Contains((string)r["CDHANO"])) continue;
          r["SNDFLG"] = true;
          r["SNDNO"] = SNDNO;
        }
        return 0;
      });
    }

    /// <summary>
    /// Records batch SNDNO in the log with the time and the number of orders flagged with it.
    /// </summary>
    [WebMethod]
    public void SetSendLog(Auth auth, int SNDNO)
    {
      SyretoStore.Write(ds =>
      {
        int cnt = ds.Tables["dtXlsxHd"].Select("SNDNO = " + SNDNO).Length;
        ds.Tables["SendLog"].Rows.Add(SNDNO, DateTime.Now, cnt);
        return 0;
      });
    }
  }
}
