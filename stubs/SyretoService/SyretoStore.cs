// Stand-in for the Syreto web service: its data, kept in one XML data file. The order, detail and
// TD tables have the columns of the program's typed DataSets (read from their .xsd files); the
// orders add the downloaded flag SNDFLG and the batch number SNDNO. Numbering holds the last batch
// number issued, SendLog one row per recorded batch. Every call reads the file, and every change
// writes it back, so the file can be edited or replaced while the service runs.
using System;
using System.Data;
using System.IO;
using System.Reflection;

namespace WelsaLio.SyretoService.Asmx
{
  internal static class SyretoStore
  {
    private static readonly object gate = new object();

    /// <summary>
    /// Path of the data file; set by the host in the service's application domain.
    /// </summary>
    internal static string DataFile;

    internal static T Read<T>(Func<DataSet, T> f)
    {
      lock (gate)
      {
        return f(Load());
      }
    }

    internal static T Write<T>(Func<DataSet, T> f)
    {
      lock (gate)
      {
        DataSet ds = Load();
        T ret = f(ds);
        ds.WriteXml(DataFile);
        return ret;
      }
    }

    /// <summary>
    /// Writes the seed data to path.
    /// </summary>
    internal static void WriteSeed(string path)
    {
      using (Stream s = Resource("seed.xml"))
      using (FileStream f = File.Create(path))
      {
        s.CopyTo(f);
      }
    }

    /// <summary>
    /// Copies the rows of src that match into a table of the shape that schema declares for a table
    /// of the same name, so that the caller receives exactly the typed table's columns.
    /// </summary>
    internal static DataTable Copy(DataTable src, string schema, Func<DataRow, bool> match)
    {
      DataTable ret = Shape(schema).Tables[src.TableName];
      foreach (DataRow r in src.Rows)
      {
        if (!match(r)) continue;
        DataRow n = ret.NewRow();
        foreach (DataColumn c in ret.Columns) n[c.ColumnName] = r[c.ColumnName];
        ret.Rows.Add(n);
      }
      ret.AcceptChanges();
      return ret;
    }

    /// <summary>
    /// The tables that schema declares, without the schema's XML namespace: the program's typed
    /// tables, created on their own by the proxy, have none and read only rows without one.
    /// </summary>
    private static DataSet Shape(string schema)
    {
      DataSet ds = new DataSet();
      using (Stream s = Resource(schema)) ds.ReadXmlSchema(s);
      ds.Namespace = "";
      foreach (DataTable t in ds.Tables) t.Namespace = "";
      return ds;
    }

    private static DataSet Load()
    {
      DataSet ds = new DataSet("SyretoData");
      foreach (string schema in new[] { "dsSyreTo.xsd", "dsPrj.xsd" })
      {
        foreach (DataTable t in Shape(schema).Tables)
        {
          DataTable c = t.Clone();
          foreach (DataColumn col in c.Columns)
          {
            if (col.DataType == typeof(DateTime)) col.DateTimeMode = DataSetDateTime.Unspecified;
          }
          ds.Tables.Add(c);
        }
      }
      ds.Tables["dtXlsxHd"].Columns.Add("SNDFLG", typeof(bool)).DefaultValue = false;
      ds.Tables["dtXlsxHd"].Columns["SNDFLG"].AllowDBNull = false;
      ds.Tables["dtXlsxHd"].Columns.Add("SNDNO", typeof(int));
      ds.Tables.Add("Numbering").Columns.Add("LASTNO", typeof(int));
      DataTable log = ds.Tables.Add("SendLog");
      log.Columns.Add("SNDNO", typeof(int));
      log.Columns.Add("SNDDT", typeof(DateTime)).DateTimeMode = DataSetDateTime.Unspecified;
      log.Columns.Add("CNT", typeof(int));
      ds.ReadXml(DataFile, XmlReadMode.IgnoreSchema);
      if (ds.Tables["Numbering"].Rows.Count == 0) ds.Tables["Numbering"].Rows.Add(0);
      return ds;
    }

    private static Stream Resource(string name)
    {
      return Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
    }
  }
}
