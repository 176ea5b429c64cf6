// Stand-in for the Syreto web service: the host. It serves Syreto.asmx at http://127.0.0.1:<port>/
// through ASP.NET in its own application domain (ApplicationHost), fed by an HttpListener.
using System;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Hosting;
using WelsaLio.SyretoService.Asmx;

namespace WelsaLio.SyretoService
{
  /// <summary>
  /// A running service. Dispose stops it.
  /// </summary>
  public sealed class SyretoHost : IDisposable
  {
    private readonly ServiceDomain domain;
    private readonly string root;

    private SyretoHost(ServiceDomain domain, string root, string url)
    {
      this.domain = domain;
      this.root = root;
      this.Url = url;
    }

    /// <summary>
    /// The service address, http://127.0.0.1:port/Syreto.asmx.
    /// </summary>
    public string Url { get; }

    /// <summary>
    /// Starts the service on 127.0.0.1:port with its data in dataFile. A data file that does not
    /// exist yet is first written from the seed.
    /// </summary>
    public static SyretoHost Start(int port, string dataFile)
    {
      dataFile = Path.GetFullPath(dataFile);
      if (!File.Exists(dataFile))
      {
        Directory.CreateDirectory(Path.GetDirectoryName(dataFile));
        SyretoStore.WriteSeed(dataFile);
      }

      // ASP.NET loads the application's types from bin/ under its physical directory, one per port.
      string root = Path.Combine(Path.GetTempPath(), "SyretoService-" + port);
      Directory.CreateDirectory(Path.Combine(root, "bin"));
      string exe = typeof(SyretoHost).Assembly.Location;
      File.Copy(exe, Path.Combine(root, "bin", Path.GetFileName(exe)), true);
      File.WriteAllText(Path.Combine(root, "Syreto.asmx"),
        "<%@ WebService Language=\"C#\" Class=\"WelsaLio.SyretoService.Asmx.Syreto, SyretoService\" %>\n");

      ServiceDomain domain = (ServiceDomain)ApplicationHost.CreateApplicationHost(typeof(ServiceDomain), "/", root);
      domain.Start(port, dataFile);
      return new SyretoHost(domain, root, "http://127.0.0.1:" + port + "/Syreto.asmx");
    }

    public void Dispose()
    {
      // The domain is unloaded from here, outside it: unloading it from a call into it would
      // leave a thread abort pending on the calling thread.
      AppDomain appDomain = this.domain.Stop();
      AppDomain.Unload(appDomain);
      try { Directory.Delete(this.root, true); } catch (IOException) { }
    }
  }

  /// <summary>
  /// Lives in the ASP.NET application domain and hands each request of its listener to HttpRuntime.
  /// </summary>
  internal sealed class ServiceDomain : MarshalByRefObject
  {
    private HttpListener listener;

    public void Start(int port, string dataFile)
    {
      SyretoStore.DataFile = dataFile;
      this.listener = new HttpListener();
      this.listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
      this.listener.Start();
      this.listener.BeginGetContext(OnContext, null);
    }

    public AppDomain Stop()
    {
      this.listener.Close();
      return AppDomain.CurrentDomain;
    }

    public override object InitializeLifetimeService()
    {
      return null;
    }

    private void OnContext(IAsyncResult ar)
    {
      HttpListenerContext ctx;
      try
      {
        ctx = this.listener.EndGetContext(ar);
      }
      catch (Exception)
      {
        // The listener was closed.
        return;
      }
      this.listener.BeginGetContext(OnContext, null);
      HttpRuntime.ProcessRequest(new ListenerWorkerRequest(ctx));
    }
  }

  /// <summary>
  /// One request of the listener as ASP.NET sees it; the response is buffered and sent at the end.
  /// </summary>
  internal sealed class ListenerWorkerRequest : SimpleWorkerRequest
  {
    private readonly HttpListenerContext ctx;
    private readonly byte[] body;
    private readonly MemoryStream output = new MemoryStream();

    public ListenerWorkerRequest(HttpListenerContext ctx)
      : base(ctx.Request.Url.AbsolutePath.TrimStart('/'), ctx.Request.Url.Query.TrimStart('?'), TextWriter.Null)
    {
      this.ctx = ctx;
      MemoryStream ms = new MemoryStream();
      ctx.Request.InputStream.CopyTo(ms);
      this.body = ms.ToArray();
    }

    public override string GetHttpVerbName() { return this.ctx.Request.HttpMethod; }
    public override string GetServerName() { return this.ctx.Request.Url.Host; }
    public override int GetLocalPort() { return this.ctx.Request.Url.Port; }
    public override string GetRemoteAddress() { return this.ctx.Request.RemoteEndPoint.Address.ToString(); }

    public override string GetKnownRequestHeader(int index)
    {
      return this.ctx.Request.Headers[GetKnownRequestHeaderName(index)];
    }

    public override string GetUnknownRequestHeader(string name)
    {
      return this.ctx.Request.Headers[name];
    }

    public override string[][] GetUnknownRequestHeaders()
    {
      var list = new System.Collections.Generic.List<string[]>();
      foreach (string name in this.ctx.Request.Headers.AllKeys)
      {
        if (GetKnownRequestHeaderIndex(name) < 0) list.Add(new[] { name, this.ctx.Request.Headers[name] });
      }
      return list.ToArray();
    }

    public override byte[] GetPreloadedEntityBody() { return this.body; }
    public override int GetPreloadedEntityBodyLength() { return this.body.Length; }
    public override int GetTotalEntityBodyLength() { return this.body.Length; }
    public override bool IsEntireEntityBodyIsPreloaded() { return true; }
    public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

    public override void SendStatus(int statusCode, string statusDescription)
    {
      this.ctx.Response.StatusCode = statusCode;
      this.ctx.Response.StatusDescription = statusDescription;
    }

    public override void SendKnownResponseHeader(int index, string value)
    {
      SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value);
    }

    public override void SendUnknownResponseHeader(string name, string value)
    {
      switch (name.ToLowerInvariant())
      {
        case "content-type": this.ctx.Response.ContentType = value; break;
        case "content-length": case "transfer-encoding": case "connection": case "keep-alive": break;
        default: this.ctx.Response.Headers[name] = value; break;
      }
    }

    public override void SendResponseFromMemory(byte[] data, int length)
    {
      this.output.Write(data, 0, length);
    }

    public override void FlushResponse(bool finalFlush) { }

    public override void EndOfRequest()
    {
      this.ctx.Response.ContentLength64 = this.output.Length;
      this.output.WriteTo(this.ctx.Response.OutputStream);
      this.ctx.Response.Close();
    }
  }
}
