/*
 * Reads a worksheet's six page margin values from their XML attributes into separate fields, and
 * passes any other attribute to LearnAttribute so it is still recorded. Unlike the other readers,
 * it never checks for an empty element and never reads children. It returns as soon as the
 * attributes are handled, leaving the reader on the element for the caller.
 */
using System.Xml;

namespace JalvoRia.Xlsx {
		//------------------------------------------
		//"」"名          worksheets -- pageMargins
		//"型"            CT_pageMargins
		//"名前空間"      http://schemas.openxmlformats.org/spreadsheetml/2006/main
		//"パス"          worksheets -- sheet -- pageMargins
		//"親"            CT_worksheet
		//"属性":  この要素は属性値を持っている
		//            attribute                                           type属性
		//bottom                                              xsd : double
		//footer                                              xsd : double
		//header                                              xsd : double
		//left                                                xsd : double
		//right                                               xsd : double
		//top                                                 xsd : double
		//------------------------------------------
		internal class CT_pageMargins : XlsxBase {
				/// <summary>
				/// Each field stays null unless the matching attribute was present, and it holds
				/// the attribute as captured by GET_ELEMNTDATA_MACRO_ATTRIBUTES, not a parsed
				/// double.
				/// </summary>
				internal XlsxBaseAttr bottom;
				internal XlsxBaseAttr footer;
				internal XlsxBaseAttr header;
				internal XlsxBaseAttr left;
				internal XlsxBaseAttr right;
				internal XlsxBaseAttr top;

				//------------------------------------------
				//                   メソッド
				//------------------------------------------

				public CT_pageMargins() {}

				// コンストラクタ
				public CT_pageMargins( XmlReader reader, XlsxBase parent ) {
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
										// Matching compares the raw attribute name exactly, so a
										// prefixed or differently cased name falls to the default
										// branch.
										case "top":
												this.GET_ELEMNTDATA_MACRO_ATTRIBUTES( ref this.top, reader );
												break;

										case "left":
												this.GET_ELEMNTDATA_MACRO_ATTRIBUTES( ref this.left, reader );
												break;

										case "right":
												this.GET_ELEMNTDATA_MACRO_ATTRIBUTES( ref this.right, reader );
												break;

										case "bottom":
												this.GET_ELEMNTDATA_MACRO_ATTRIBUTES( ref this.bottom, reader );
												break;

										case "footer":
												this.GET_ELEMNTDATA_MACRO_ATTRIBUTES( ref this.footer, reader );
												break;

										case "header":
												this.GET_ELEMNTDATA_MACRO_ATTRIBUTES( ref this.header, reader );
												break;

										default:
												this.LearnAttribute( reader.Name, reader.Value, null, false, -1 );
												break;
										}
								}

								// 戻る
								reader.MoveToElement();
						}

						// The earlier MoveToElement call moves the reader back from its last
						// attribute to the element itself, which is where the caller expects it
						// when reading resumes.
						return true;
				}
		}
}
