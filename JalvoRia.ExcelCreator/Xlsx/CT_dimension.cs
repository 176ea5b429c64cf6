/*
 * Holds the ref attribute of a sheet's dimension element, read from XML, and on request turns it
 * into numeric start and end coordinates. Other attributes go to LearnAttribute and child elements
 * to the default node list. SetRef should run only after parsing, so that reference has a value to
 * convert.
 */
using System.Xml;


namespace JalvoRia.Xlsx {
		// dimension
		internal class CT_dimension: XlsxBase {

				// ref 範囲
				internal XlsxBaseAttr reference;
				//行列数値
				internal int rsx = -1;
				/// <summary>
				/// Together with rsx above, these are the start and end corners that SetRef fills;
				/// rsx of -1 means no conversion has succeeded.
				/// </summary>
				internal int rsy = -1;
				internal int rex = -1;
				internal int rey = -1;


				//------------------------------------------
				//                   メソッド
				//------------------------------------------

				public CT_dimension() {}

				// コンストラクタ
				public CT_dimension( XmlReader reader, XlsxBase parent ) {
						// 親ノードのセット
						this.SetParent( parent, null );

						// XML読み込みリーダーによるプロパティのセット
						this.GetElementData( reader );
				}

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
										case "ref":
												this.GET_ELEMNTDATA_MACRO_ATTRIBUTES( ref this.reference, reader );
												break;

										default:
												this.LearnAttribute( reader.Name, reader.Value, null, false, -1 );
												break;
										}
								}

								// 戻る
								reader.MoveToElement();
						}

						// 空要素なら終わる
						if ( reader.IsEmptyElement ) {
								return true;
						}

						// 子要素
						while ( reader.Read() ) {
								// 自身の閉じタグなら終わる
								if ( reader.NodeType == XmlNodeType.EndElement ) {
										break;
								}

								// 要素のみ
								if ( reader.NodeType == XmlNodeType.Element ) {
										this.AppendDefaultNodeList( reader, null, -1, false );
								}
						}
						return true;
				}

				//ref範囲を行列数値に変換する
				internal void SetRef() {
						int dummyx = 0;
						int dummyy = 0;
						// All four values are reset first, so nothing from an earlier call
						// survives. When A1toXYW reports failure, only rsx is forced back to -1,
						// so callers should test rsx.
						rsx = rsy = rex = rey = -1;
						if ( !XlsxShared.A1toXYW( reference.value, ref rsx, ref rsy, ref rex, ref rey, ref dummyx, ref dummyy ) ) {
								rsx = -1;
						}
				}
		}
}
