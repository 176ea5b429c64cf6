/*
 * Models one sheetView element. A few view attributes are captured into fields and the selection
 * child into its own field; everything else is kept through LearnAttribute or the default child
 * list. SetActivate makes a given area the selection and its first cell both the top-left visible
 * cell and the active cell. It marks the node modified when a selection has to be added.
 */
using System;
using System.Xml;

namespace JalvoRia.Xlsx {
	internal class CT_sheetView : XlsxBase {
				/// <summary>
				/// Of these attribute fields, only showZeros, tabSelected and workbookViewId are
				/// filled while parsing, and SetActivate fills topLeftCell; the rest stay null
				/// here.
				/// </summary>
				internal XlsxBaseAttr colorId;
				internal XlsxBaseAttr defaultGridColor;
				internal XlsxBaseAttr rightToLeft;
				internal XlsxBaseAttr showFormulas;
				internal XlsxBaseAttr showGridLines;
				internal XlsxBaseAttr showOutlineSymbols;
				internal XlsxBaseAttr showRowColHeaders;
				internal XlsxBaseAttr showRuler;
				internal XlsxBaseAttr showWhiteSpace;
				internal XlsxBaseAttr showZeros;
				internal XlsxBaseAttr tabSelected;
				internal XlsxBaseAttr topLeftCell;
				internal XlsxBaseAttr view;
				internal XlsxBaseAttr windowProtection;
				internal XlsxBaseAttr workbookViewId;
				internal XlsxBaseAttr zoomScale;
				internal XlsxBaseAttr zoomScaleNormal;
				internal XlsxBaseAttr zoomScalePageLayoutView;
				internal XlsxBaseAttr zoomScaleSheetLayoutView;

				internal CT_selection selection;

				//------------------------------------------
				//                   メソッド
				//------------------------------------------

				public CT_sheetView() {}

				// コンストラクタ
				public CT_sheetView( XmlReader reader, XlsxBase parent ) {
						// 親ノードのセット
						this.SetParent( parent, null );

						// XML読み込みリーダーによるプロパティのセット
						this.GetElementData( reader );
				}

				// オブジェクト解放
				protected override void Dispose( bool disposing ) {
						if ( !this.disposed ) {
								if ( disposing ) {
									// Only the reference is dropped; the selection node itself is
									// not disposed here.
									this.selection = null;
								}
						}

						base.Dispose( disposing );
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
										case "showZeros":
												this.GET_ELEMNTDATA_MACRO_ATTRIBUTES( ref this.showZeros, reader );
												break;

										case "tabSelected":
												this.GET_ELEMNTDATA_MACRO_ATTRIBUTES( ref this.tabSelected, reader );
												break;

										case "workbookViewId":
												this.GET_ELEMNTDATA_MACRO_ATTRIBUTES( ref this.workbookViewId, reader );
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
										switch ( reader.Name ) {
										case "selection":
												// The selection child is bound to the selection
												// field through the single-node helper, and
												// SetActivate reuses it rather than adding a second
												// selection.
												this.GET_ELEMNTDATA_MACRO_CHILD_NODE<CT_selection>( ref this.selection, reader );
												break;

										default:
												this.AppendDefaultNodeList( reader, null, -1, false );
												break;
										}
								}
						}
						return true;
				}

				//指定位置にセルを選択状態とする
				internal bool SetActivate( string cellArea ) {
						if ( !XlsxBaseAttr.IsValid( topLeftCell ) ) {
								topLeftCell = new XlsxBaseAttr();
						}

						//指定された箇所を選択状態に設定する
						string cellName = cellArea.Split(new char[]{ ':' })[0].Split( new char[] { ',' })[0];
						topLeftCell.value = cellName;
						this.LearnAttribute( "topLeftCell", null, topLeftCell, true, -1 );

						if ( this.selection == null ) {
								this.selection = new CT_selection();
								this.selection.SetParent( this, "selection" );
								// A new selection is inserted at position 0 of the child list, so
								// it comes before any other child. SetModify is called only on
								// this path.
								this.AppendDefaultNodeList( null, selection, 0, false );

								// モジュール更新
								this.SetModify();
						}

						//要素の値をリセット
						if ( !XlsxBaseAttr.IsValid( this.selection.activeCell ) ) {
								this.selection.activeCell = new XlsxBaseAttr();
						}
						this.selection.activeCell.value = cellName;
						this.selection.LearnAttribute( "activeCell", null, this.selection.activeCell, true, -1 );

						if ( !XlsxBaseAttr.IsValid( this.selection.sqref ) ) {
								this.selection.sqref = new XlsxBaseAttr();
						}
						// sqref keeps the full area string, so the selection can span more than
						// the single active cell.
						this.selection.sqref.value = cellArea;
						this.selection.LearnAttribute( "sqref", null, this.selection.sqref, true, -1 );

						return true;
				}

		}

}
