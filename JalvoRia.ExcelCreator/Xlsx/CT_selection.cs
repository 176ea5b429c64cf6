/*
 * Reads a sheet view's selection element and keeps only the activeCell and sqref attributes in
 * fields. Every other attribute goes through LearnAttribute, including those whose fields are
 * declared here. There is no child loop, so parsing ends with the reader back on the element.
 */
using System.Xml;

namespace JalvoRia.Xlsx {

		internal class CT_selection: XlsxBase {
				/// <summary>
				/// Only activeCell and sqref are filled by the parser. CT_sheetView.SetActivate
				/// also writes these two, and it creates a bare instance through the parameterless
				/// constructor when none was read.
				/// </summary>
				internal XlsxBaseAttr activeCell;
				internal XlsxBaseAttr activeCellId;
				internal XlsxBaseAttr pane;
				internal XlsxBaseAttr simple;
				internal XlsxBaseAttr sqref;


				//------------------------------------------
				//"」"名          Selection
				//"型"            CT_selection
				//"名前空間"      http://schemas.openxmlformats.org/spreadsheetml/2006/main
				//"パス"          worksheets -- sheet -- sheetView -- selection
				//"親"            CT_sheetView
				//"属性":  この要素は属性値を持っている
				//activeCell                                          ST_CellRef
				//activeCellId
				//pane                                                ST_Pane
				//simple                                              xsd:boolean
				//sqref                                               ST_Sqref

				//------------------------------------------
				//                   メソッド
				//------------------------------------------

				public CT_selection() {}

				// コンストラクタ
				public CT_selection( XmlReader reader, XlsxBase parent ) {
						// 親ノードのセット
						this.SetParent( parent, null );

						// XML読み込みリーダーによるプロパティのセット
						this.GetElementData( reader );
				}



				//------------------------------------------
				//                   XML読み込み
				//------------------------------------------

				// XML読み込みリーダーによるプロパティのセット
				internal override bool GetElementData( XmlReader reader ) {
						// 自ノードの保持
						this.SetOriginalNodeName( reader );

						// 属性値
						if ( reader.HasAttributes ) {
								int cnt = reader.AttributeCount;
								for( int i = 0; i < cnt; ++i ) {
										reader.MoveToAttribute( i );
										switch ( reader.Name ) {
										case "activeCell":
												this.GET_ELEMNTDATA_MACRO_ATTRIBUTES( ref this.activeCell, reader );
												break;

										case "sqref":
												this.GET_ELEMNTDATA_MACRO_ATTRIBUTES( ref this.sqref, reader );
												break;

										// pane, simple and activeCellId are not matched above, so
										// they arrive here and their fields stay null.
										default:
												this.LearnAttribute( reader.Name, reader.Value, null, false, -1 );
												break;
										}
								}

								// 戻る
								reader.MoveToElement();
						}

						// Returns true unconditionally; nothing in the attribute pass reports
						// failure.
						return true;
				}
		}
}
