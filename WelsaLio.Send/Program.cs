/*
 * Runs the send program's main form, built with a new Auth, on an STA thread with visual styles
 * enabled.
 */
using System;
using System.Windows.Forms;
using WelsaLio.SyretoWsv;

namespace WelsaLio.Send
{
  static class Program
  {
    /// <summary>
    /// アプリケーションのメイン エントリ ポイントです。
    /// </summary>
    [STAThread]
    static void Main()
    {
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);
      Application.Run(new frmSendMain(new Auth()));
    }
  }
}
