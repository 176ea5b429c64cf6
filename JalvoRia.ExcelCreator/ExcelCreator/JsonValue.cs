/*
 * Holds a grid of cell values as a list of rows, filled by deserializing a JSON array of arrays
 * and read back by cell or as JSON text. SetValue replaces the shared list that GetValue and
 * GetJsonValue later read. Static helpers turn strings with ASCII or full-width digits and signs
 * into numbers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;
using System.Drawing;
using System.IO;
using System.Text;

namespace JalvoRia.ExcelCreator
{
	public class JsonValue
	{
		List<List<object>> cellValue;
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public JsonValue()
		{
		}

		public List<List<object>> Rows
		{
			set
			{	cellValue = value;
			}
		}

		public Point SetValue(string cellValues)
		{	Point	maxSize;
			// Line breaks travel through the parser as a "<br>" marker, and the loop below
			// restores CRLF in each string cell that holds it.
			cellValues = cellValues.Replace("\r\n","<br>");
			// Stays (-1,-1) only when deserialization yields null.
			maxSize = new Point(-1,-1);
			if (cellValue != null)
			{	cellValue.Clear();
			}
			
			// 文字列をListにデシリアライズ
			var serializer = new DataContractJsonSerializer(
				typeof( List<List<object>> ));
				
			var ms = new MemoryStream(
				Encoding.Unicode.GetBytes( cellValues ));
					
			cellValue = (List<List<object>>)serializer.ReadObject(ms);

			if (cellValue != null)
			{
				maxSize.Y = cellValue.Count;
				// Width comes from the first row alone, so [[1,2],[3,4],[5,6]] returns X=2, Y=3.
				maxSize.X = (cellValue.Count > 0) ? cellValue[0].Count : 0;

				for ( int row = 0 ; row < maxSize.Y ; row++ )
				{
					for ( int col = 0 ; col < maxSize.X ; col++ )
					{
						if (cellValue[row][col] != null)
						{
							string	value = cellValue[row][col].ToString();
							int	idx;
							if ((idx=value.IndexOf("<br>")) >= 0)
							{
								cellValue[row][col] = value.Replace("<br>","\r\n");
							}
						}
					}
				}

			}
		
			return maxSize;
		}

		public object GetValue(int x,int y)
		{
			if (cellValue == null || y >= cellValue.Count)
			{ return null;
			}
			// The column bound is checked against the first row's length.
			if (x >= cellValue[0].Count)
			{	return null;
			}
			
			return cellValue[y][x];
		}

		public string GetJsonValue()
		{
			var serializer = new DataContractJsonSerializer(typeof( List<List<object>> ));

			var ms = new MemoryStream();
			serializer.WriteObject(ms,cellValue);
			// Rewinds so the reader starts at the written JSON.
			ms.Position = 0;
				
			return new StreamReader(ms).ReadToEnd();				
		}
		/// <summary>
		/// 文字列型→数値型変換
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static Int32 ToInt32(string value){
			char[] chars=new char[value.Length];
			int charindex=0;
			for(int idx=0; idx<value.Length; ++idx){
				char c=value[idx];
				if(  ((c>='0'&&c<='9')
					||c=='+'||c=='-'
					||(c>=0xFF10 && c<=0xFF19) /* ０～９ */
					||c==0xFF0B  /* ＋ */
					||c==0xFF0D ) ) {	/* － */
					// Full-width characters are shifted down by 0xFEE0, so '５' (0xFF15) becomes
					// '5'; other characters are dropped, so "1,234" gives 1234.
					chars[charindex++]=(c>=0xFF01) ? (char)(c-0xFEE0) : c;
						
				}
				else if(c=='.' || c=='．'){
					// Digits after a decimal point are ignored, so "12.9" gives 12.
					break;
				}
			}
				
			Int32 iRetValue=Convert.ToInt32(new string(chars,0,charindex));
			return iRetValue; 

		}
			
 		/// <summary>
 		/// 文字列型→数値型変換
 		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public static double ToDouble(string value){
			char[] chars=new char[value.Length];
			int charindex=0;
			for(int idx=0; idx<value.Length; ++idx){
				char c=value[idx];
				if(  ((c>='0'&&c<='9')
					||c=='+'||c=='-'||c=='.'||c=='e'||c=='E' 
					||(c>=0xFF10 && c<=0xFF19) /* ０～９ */
					||c==0xFF0B  /* ＋ */
					||c==0xFF0D  /* － */
					||c==0xFF0E  /* ． */
					||c==0xFF45  /* ｅ */
					||c==0xFF25) ) {	/* Ｅ */
					// Every accepted character is kept, including repeated '.' or 'e'.
					chars[charindex++]=(c>=0xFF01) ? (char)(c-0xFEE0) : c;
					
				}
			}
			
			double dRetValue=Convert.ToDouble(new string(chars,0,charindex));
			return dRetValue;
		}

		public static bool IsInt(object arg)
		{
			double	d = ToDouble((string)arg);

			// Rejects values outside the Int32 range before the cast.
			if (d > 2147483647.0 || d < -2147483648.0)
			{	return false;
			}
			return (int)d == d;
		}
		public static bool IsIntDiv100(object arg)
		{	
			if (IsInt(arg) == false)
			{
				return false;
			}
			// "300" gives true and "250" false.
			return ((ToInt32((string)arg) % 100) == 0) ? true : false;
		}
	}
	
}
