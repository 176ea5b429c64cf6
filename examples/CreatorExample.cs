// Uses the bundled library as another program would: an xlsx book with a text, a number with a
// format and a date, closed with a PDF name (both in the current folder).
using System;
using System.IO;
using JalvoRia.ExcelCreator;

class CreatorExample
{
    static void Main()
    {
        string xlsx = Path.GetFullPath("CreatorExample.xlsx"), pdf = Path.GetFullPath("CreatorExample.pdf");
        using (Creator creator = new Creator())
        {
            creator.Error += (sender, e) => Console.WriteLine("ErrorNo " + (int)creator.ErrorNo + ": " + creator.ErrorMessage);
            if (creator.CreateBook(xlsx, 1, xlsxVersion.ver2016) < 0) return;
            creator.SheetName = "Example";
            creator.Cell("A1").Str = "発注番号";
            creator.Cell("B1").Str = "TD2405001";
            creator.Pos(0, 1).Str = "金額";
            creator.Pos(1, 1).Value = 1234.5;
            creator.Pos(1, 1).Attr.Format = "#,##0.00";
            creator.Pos(0, 2).Str = "納期";
            creator.Pos(1, 2).Value = new DateTime(2024, 5, 31);
            creator.Pos(1, 2).Attr.Format = "yyyy/mm/dd";
            creator.CloseBook(true, pdf, false);
            if (creator.IsPdfSaved) Console.WriteLine("Wrote " + xlsx + " and " + pdf);
        }
    }
}
