/*
 * Reads the sheetViews container: its own attributes are recorded through LearnAttribute, and each
 * sheetView child is handed to the array helper so several views can be held. Any other child goes
 * to the default node list.
 */
using System.Xml;

namespace JalvoRia.Xlsx {
		internal class CT_sheetViews: XlsxBase {
				internal CT_sheetView sheetView;

				//------------------------------------------
				//                   メソッド
				//------------------------------------------

				public CT_sheetViews() {}

				// コンストラクタ
				public CT_sheetViews( XmlReader reader, XlsxBase parent ) {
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
										this.LearnAttribute( reader.Name, reader.Value, null, false, -1 );
								}

								// 戻る
								reader.MoveToElement();
						}

						// 空要素なら終わる
						if ( reader.IsEmptyElement ) {
								// A self-closing sheetViews has no children, and calling Read here
								// would move past it into the following content.
								return true;
						}

						// 子要素
						while ( reader.Read() ) {
								// 自身の閉じタグなら終わる
								if ( reader.NodeType == XmlNodeType.EndElement ) {
										// The first end tag reached is treated as this element's
										// own, so each child call must leave the reader past that
										// child's end tag.
										break;
								}

								// 要素のみ
								if ( reader.NodeType == XmlNodeType.Element ) {
										switch ( reader.Name ) {
										case "sheetView":
												// sheetView要素の取り込み
												this.GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_sheetView>( reader );
												break;

										default:
												this.AppendDefaultNodeList( reader, null, -1, false );
												break;
										}
								}
						}
						return true;
				}

		}


}
