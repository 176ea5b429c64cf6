/*
 * Holds a worksheet's rows, kept sorted by zero-based row index ry through ChildCompare, and
 * offers row and cell access on top of them. Lookups build a throwaway CT_row or CT_c carrying
 * only the wanted index and pass it to BinarySearch. Writes go through SelectRow with create set,
 * which adds a missing row with CreateRow. Row and column insertion and deletion first shift or
 * clear dependent data held by the parent CT_worksheet and its book, then renumber the rows and
 * cells themselves. start and next share one read cursor, so start must be called before a scan.
 */
using System;
using System.Xml;
using JalvoRia.ExcelCreator;

namespace JalvoRia.Xlsx {
		internal class CT_sheetData: XlsxBase {

				/// <summary>
				/// Cursor of the start/next scan: an index into the row list and an index into the
				/// current row's cell list. int.MaxValue marks an exhausted or empty position.
				/// </summary>
				internal int read_row_index;
				internal int read_col_index;

				internal int ownSheetIndex;       //workbook上にあるシートのインデックスが入る
				internal int maxSharedIndex;
				internal XlsxBookData xlsxBookData;
				internal XlsxSheetData xlsxSheetData;
				internal int defry;
				internal TemporaryFile searchStream;
				internal StreamMode streamMode;

				public CT_sheetData() {}

				// コンストラクタ
				public CT_sheetData( XmlsEntry entry, XlsxBase parent ) {
						//子ノードリストの初期確保
						this.mainNodeList.Capacity = 1024;

						// 親ノードのセット
						this.SetParent( parent, null );

						// These are copied from the entry before parsing starts, so they are
						// already set while rows are read.
						streamMode = entry.streamMode;
						searchStream = entry.searchStream;

						// XML読み込みリーダーによるプロパティのセット
						this.GetElementData( entry.xlsxXml.reader );
				}

				// オブジェクト解放
				protected override void Dispose( bool disposing ) {
						if ( !this.disposed ) {
								if ( disposing ) {
									// Every row is disposed before the base class releases this
									// node.
									int cnt = this.mainNodeList.Count;
									for( int i = 0; i < cnt; ++i ) {
											this.mainNodeList[i].Dispose();
									}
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
										this.LearnAttribute( reader.Name, reader.Value, null, false, -1 );
								}

								// 戻る
								reader.MoveToElement();
						}

						// 空要素なら終わる
						if ( reader.IsEmptyElement ) {
								return true;
						}

						// 子要素
						this.defry = -1;
						while ( reader.Read() ) {
								// 自身の閉じタグなら終わる
								if ( reader.NodeType == XmlNodeType.EndElement ) {
										break;
								}

								// 要素のみ
								if ( reader.NodeType == XmlNodeType.Element ) {
										switch ( reader.Name ) {
										case "row":
												// row要素の取り込み
												this.GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_row>( reader );
												break;

										default:
												this.AppendDefaultNodeList( reader, null, -1, false );
												break;
										}
								}
						}
						return true;
				}

				//コンパレータ
				internal override int ChildCompare( XlsxBase item1, XlsxBase item2 ) {
						CT_row c1 = ( CT_row )item1;
						CT_row c2 = ( CT_row )item2;

						// Rows sort ascending by ry. For indexes in the sheet's 0..1048575 range,
						// the subtraction cannot overflow.
						return c1.ry - c2.ry;
				}
				//------------------------------------------
				//                   機能
				//------------------------------------------

				//指定位置の行を選択する
				//引数  sy・・・行(0start)
				//      create・・・存在しなかったら生成するかのどうか
				//戻り値 CT_row -- 存在しないとnull
				internal CT_row SelectRow( int sy, bool create ) {
						// A probe row carrying only ry serves as the search key, since
						// ChildCompare looks only at ry.
						CT_row sap = new CT_row();
						sap.ry = sy;

						int r = this.BinarySearch( sap, SearchMode.FindOnly, null );
						sap = null;

						if ( r >= 0 ) {
								return ( CT_row )this.mainNodeList[r];
						}
						else if ( create ) {
								// When the row is absent and create is true, CreateRow inserts it
								// in sorted position and marks the node modified.
								return CreateRow( sy, null );
						}

						return null;
				}
				//行インスタンスの生成
				//元行を指定すると元行の属性・子要素から自身を作る
				//戻り値はオブジェクトそのもの
				internal CT_row CreateRow( int sy, CT_row sourceRow ) {
						CT_row row = new CT_row();
						row.r = new XlsxBaseAttr();
						row.spans = new XlsxBaseAttr();

						Boolean useSource = ( sourceRow != null );

						if ( useSource ) {
								// Copy brings over the source row's attributes and cells. Each
								// copied cell is then moved to row sy, and its r name is rebuilt
								// from its rx and the new ry.
								row.Copy( sourceRow );

								// セルの位置属性の更新
								foreach( CT_c c in row.mainNodeList ) {
										c.ry = sy;
										if ( c.r == null ) {
												c.r = new XlsxBaseAttr();
										}
										c.r.value = new XlsxShared.Cells( c.rx, c.ry ).GetName();
								}
						}

						row.SetParent( this, "row" );

						// ry is zero-based while r is one-based in the XML, so ry 0 is written as
						// "1".
						row.ry = sy;

						//属性
						row.r.value = ( row.ry + 1 ).ToString();
						row.LearnAttribute( "r", null, row.r, useSource, -1 );
						row.LearnAttribute( "spans", null, row.spans, useSource, -1 );

						//親のsheetFormatPrにカスタム高さの指定がある場合は自身のht, customHeightを生成する。
						CT_worksheet parentSheet = ( CT_worksheet )parent;
						// Only fresh rows take the sheet default. When sheetFormatPr has
						// customHeight "1", a row without a valid ht copies the name and value of
						// defaultRowHeight and is flagged customHeight "1". The parent must be a
						// CT_worksheet, or the cast throws.
						if ( !useSource && ( parentSheet.xlsxSheetData.worksheet.sheetFormatPr != null && parentSheet.xlsxSheetData.worksheet.sheetFormatPr.customHeight != null && parentSheet.xlsxSheetData.worksheet.sheetFormatPr.customHeight.value == "1" ) ) {
								if ( !XlsxBaseAttr.IsValid( row.ht ) ) {
										row.ht = new XlsxBaseAttr();
										row.ht.name = parentSheet.xlsxSheetData.worksheet.sheetFormatPr.defaultRowHeight.name;
										row.ht.value = parentSheet.xlsxSheetData.worksheet.sheetFormatPr.defaultRowHeight.value;
								}
								row.customHeight = new XlsxBaseAttr();
								row.customHeight.value = "1";
								row.LearnAttribute( "ht", null, row.ht, useSource, -1 );
								row.LearnAttribute( "customHeight", null, row.customHeight, useSource, -1 );
						}

						// SortedAddChild keeps the row list ordered, so later binary searches stay
						// correct.
						this.SortedAddChild( row, null );

						// モジュール更新
						this.SetModify();

						return row;
				}
				// 行の削除
				internal Boolean RemoveRow( int sy ) {
						CT_row sap = new CT_row();
						sap.ry = sy;

						int r = this.BinarySearch( sap, SearchMode.FindOnly, null );

						// A missing row reports false without marking anything modified.
						if ( r < 0 ) {
								return false;
						}

						// モジュール更新
						this.SetModify();

						return this.RemoveChild( r, 1 );
				}
				// セルの削除
				internal Boolean RemoveCell( int sx, int sy ) {
						CT_row row = SelectRow( sy, false );

						if ( row == null ) {
								return false;
						}

						// Deleting the cell is left to the row; an absent row reports false.
						return row.RemoveCell( sx );
				}




				//値を保存
				internal Boolean WriteValue( int sx, int sy, XlsxCellValue cellValue ) {
						// Out-of-range positions are rejected before any row can be created.
						if ( !CheckPoint( sx, sy ) ) {
								return false;
						}

						// With create set, a missing row is added before the value is written into
						// it.
						CT_row row = this.SelectRow( sy, true );
						if ( row == null ) {
								return false;
						}

						row.WriteValue( sx, cellValue );
						return true;
				}

				private Boolean CheckPoint( int sx, int sy ) {
						// The bounds are zero-based sheet limits: columns 0..16383 and rows
						// 0..1048575. So sx 16384, sy 1048576 or any negative index fails.
						if ( sx > 16383 ) {
								return false;
						}

						if ( sy > 1048575 ) {
								return false;
						}

						// 入力位置
						if ( sx < 0 || sy < 0 ) {
								return false;
						}

						return true;
				}

				//指定位置のセルを取得する。存在しないとnull
				internal CT_c SelectCell( int sx, int sy ) {
						CT_row row = SelectRow( sy, false );
						if ( row == null ) {
								return null;
						}
						return row.SelectCell( sx, false );
				}

				//指定位置から順に走査
				internal Boolean start( int sx, int sy ) {
						// Rows are located in FindOfStartPos mode. A negative result leaves the
						// row cursor at int.MaxValue, so next returns false at once.
						CT_row sap = new CT_row();
						sap.ry = sy;

						int r = this.BinarySearch( sap, SearchMode.FindOfStartPos, null );

						if ( r < 0 ) {
								this.read_row_index = int.MaxValue;
								return false;
						}

						this.read_row_index = r;

						CT_c c = new CT_c();
						c.rx = sx;
						CT_row row = ( CT_row )this.mainNodeList[read_row_index];
						// sx applies only in the first row found; when next moves to a later row,
						// it restarts at column 0. If that first row has no position for sx,
						// read_col_index becomes int.MaxValue and next skips straight to the
						// following row.
						this.read_col_index = row.BinarySearch( c, SearchMode.FindOfStartPos, null );
						if ( this.read_col_index < 0 ) {
								this.read_col_index = int.MaxValue;
						}


						return true;
				}

				//見つけた位置のセルを取得
				internal Boolean next( ref int sx, ref int sy, ref CT_row row, ref CT_c cell ) {
						// Each call returns one cell and advances the column cursor. When the
						// cursor passes the end of a row, it resets to 0 and moves to the next
						// row, so empty rows are skipped. sx, sy, row and cell are written only
						// when true is returned; running out calls SetModify before returning
						// false.
						int maxrow = this.GetMainChildCount();
						while ( read_row_index < maxrow ) {
								CT_row currentRow = ( CT_row )this.mainNodeList[read_row_index];
								int rowct = currentRow.GetMainChildCount();
								if ( this.read_col_index >= rowct ) {
										this.read_col_index = 0;
								}
								else {
										cell = ( CT_c )currentRow.mainNodeList[read_col_index];
										sy = cell.ry;
										sx = cell.rx;
										row = currentRow;
										this.read_col_index++;
										return true;
								}
								this.read_row_index++;
						}

						// モジュール更新
						this.SetModify();

						return false;
				}

				//入力済みセルの最大入力セル番地を求める
				internal Boolean GetLastPos( ref int sx, ref int sy, Boolean dataOnly, Boolean xOnly ) {

						// Both values start at -1, so when no cell qualifies, the outputs are -1
						// and the result is false.
						int lastx = -1;
						int lasty = -1;
						Boolean ret;
						ret = start( 0, 0 );
						while ( ret ) {
								int xx = 0, xy = 0;

								//参照
								CT_row trow = null;
								CT_c c = null;
								ret = next( ref xx, ref xy, ref trow, ref c );
								if ( !ret ) {
										//終了
										break;
								}

								// A cell counts as data when vMode is non-zero or its v or f node
								// holds a non-empty value. With dataOnly false, every visited cell
								// counts.
								if ( c.vMode != 0 || ( c.v != null && c.v.nodeValue != "" && c.v.nodeValue != null ) || ( c.f != null && c.f.nodeValue != "" && c.f.nodeValue != null ) ) {
										lasty = xy;
										// Rows are scanned in ascending order, so lasty ends as
										// the highest qualifying row. With xOnly, lastx is the
										// widest column seen; otherwise it is the column of the
										// last qualifying cell in scan order. For cells at (5,0)
										// and (2,3), the result is (5,3) with xOnly and (2,3)
										// without.
										if ( xOnly ) {
												if ( xx > lastx ) {
														lastx = xx;
												}
										}
										else {
												lastx = xx;
										}
								}
								else {
										if ( !dataOnly ) {
												lasty = xy;
												if ( xOnly ) {
														if ( xx > lastx ) {
																lastx = xx;
														}
												}
												else {
														lastx = xx;
												}
										}
								}
						}

						sx = lastx;
						sy = lasty;

						return lasty >= 0;
				}

				//列の挿入
				internal Boolean ColumnInsert( int rx, int count ) {
						// Everything keyed by address is shifted before the cells move. The
						// arguments follow the order basex, basey, deleteXCount, deleteYCount,
						// moveXCount, moveYCount, so insertion passes count as moveXCount.
						CT_worksheet parentSheet = ( CT_worksheet )parent;

						//CalcChain更新
						( ( CT_worksheet )parent ).xlsxBookData.CalcChainChangeAddress( rx, 0, 0, 0, count, 0, parentSheet );

						//ブック情報 定義された名前の更新
						if ( ( ( CT_worksheet )parent ).xlsxBookData.workbook.definedNames != null ) {
								((CT_worksheet)parent).xlsxBookData.workbook.definedNames.ChangeAddress(rx, 0, 0, 0, count, 0, parentSheet.ownSheetIndex);
						}

						//マージセルの更新
						if ( parentSheet.mergeCells != null ) {
								parentSheet.mergeCells.ChangeAddress( rx, 0, 0, 0, count, 0 );
						}

						// ハイパーリンクの更新
						if ( parentSheet.hyperlinks != null ) {
								parentSheet.hyperlinks.ChangeAddress( rx, 0, 0, 0, count, 0 );
						}

						// 名前付きセルを更新
						parentSheet.xlsxSheetData.varName.ChangeAddress( rx, 0, 0, 0, count, 0 );

						ChangeChartAddress( rx, 0, 0, 0, count, 0, parentSheet );

						//条件付き書式の更新
						parentSheet.xlsxSheetData.ChangeConditionalFomattingAddress( rx, 0, 0, 0, count, 0 );

						// Each row shifts its own cells from rx onward, and the column definitions
						// in cols follow afterwards.
						for ( int i = GetMainChildCount() - 1; i >= 0; i-- ) {
								CT_row row = ( CT_row )this.mainNodeList[i];
								row.ColumnInsert( rx, count );
						}

						// 列情報の更新
						CT_cols cols = ( ( CT_worksheet )parent ).cols;
						if ( cols != null ) {
								cols.ColumnInsert( rx, count );
						}

						// モジュール更新
						this.SetModify();

						return true;
				}
				//列削除
				// condense -- false:アドレスを変更しない, true:アドレスを変更する。
				internal Boolean ColumnDelete( int rx, int count, Boolean condense ) {
						// Calc chain entries and conditional formatting in columns rx..rx+count-1,
						// over every row, are cleared whether or not condense is set. For rx 3 and
						// count 2, that means columns 3 and 4.
						CT_worksheet parentSheet = ( CT_worksheet )parent;

						//CalcChain削除
						( ( CT_worksheet )parent ).xlsxBookData.CalcChainClear( ( CT_worksheet )parent, rx, 0, rx + count - 1, 1048575 );

						// 条件付き書式の削除
						parentSheet.xlsxSheetData.ClearConditionalFormatting( rx, 0, rx + count - 1, 1048575 );

						// Addresses move only with condense. count is passed as deleteXCount, and
						// the calc chain also receives -count as its X move.
						if ( condense ) {
								//CalcChain更新
								( ( CT_worksheet )parent ).xlsxBookData.CalcChainChangeAddress( rx, 0, count, 0, -count, 0, parentSheet );

								//ブック情報 定義された名前の更新
								if ( ( ( CT_worksheet )parent ).xlsxBookData.workbook.definedNames != null ) {
										((CT_worksheet)parent).xlsxBookData.workbook.definedNames.ChangeAddress(rx, 0, count, 0, 0, 0, parentSheet.ownSheetIndex);
								}

								//マージセルの更新
								if ( parentSheet.mergeCells != null ) {
										parentSheet.mergeCells.ChangeAddress( rx, 0, count, 0, 0, 0 );
								}

								// ハイパーリンクの更新
								if ( parentSheet.hyperlinks != null ) {
										parentSheet.hyperlinks.ChangeAddress( rx, 0, count, 0, 0, 0 );
								}

								// 名前付きセルを更新
								parentSheet.xlsxSheetData.varName.ChangeAddress( rx, 0, count, 0, 0, 0 );

								ChangeChartAddress( rx, 0, count, 0, 0, 0, parentSheet );

								//条件付き書式の更新
								parentSheet.xlsxSheetData.ChangeConditionalFomattingAddress( rx, 0, count, 0, 0, 0 );
						}

						for ( int i = GetMainChildCount() - 1; i >= 0; i-- ) {
								CT_row row = ( CT_row )this.mainNodeList[i];
								// condense is passed unchanged to each row and then to cols.
								row.ColumnDelete( rx, count, condense );
						}

						// 列情報の更新
						if ( ( ( CT_worksheet )parent ).cols != null ) {
								((CT_worksheet)parent).cols.ColumnDelete(rx, count, condense);
						}

						// モジュール更新
						this.SetModify();

						return true;
				}

				//行挿入
				internal Boolean RowInsert( int ry, int count ) {
						// As with columns, dependent addresses are moved first, here with count as
						// moveYCount. If the search finds no starting row, the method returns
						// false after those updates have already been made.
						CT_worksheet parentSheet = ( CT_worksheet )parent;

						// CalcChain更新
						( ( CT_worksheet )parent ).xlsxBookData.CalcChainChangeAddress( 0, ry, 0, 0, 0, count, parentSheet );

						// ブック情報 定義された名前の更新
						if ( ( ( CT_worksheet )parent ).xlsxBookData.workbook.definedNames != null ) {
								((CT_worksheet)parent).xlsxBookData.workbook.definedNames.ChangeAddress(0, ry, 0, 0, 0, count, parentSheet.ownSheetIndex);
						}

						// マージセルの更新
						if ( parentSheet.mergeCells != null ) {
								parentSheet.mergeCells.ChangeAddress( 0, ry, 0, 0, 0, count );
						}

						// ハイパーリンクの更新
						if ( parentSheet.hyperlinks != null ) {
								parentSheet.hyperlinks.ChangeAddress( 0, ry, 0, 0, 0, count );
						}

						// 名前付きセルを更新
						parentSheet.xlsxSheetData.varName.ChangeAddress( 0, ry, 0, 0, 0, count );

						ChangeChartAddress( 0, ry, 0, 0, 0, count, parentSheet );

						//条件付き書式の更新
						parentSheet.xlsxSheetData.ChangeConditionalFomattingAddress( 0, ry, 0, 0, 0, count );

						CT_row row = new CT_row();
						row.ry = ry;

						// The walk starts at the FindOfStartPos index and moves every row from
						// there onward by count.
						int find = BinarySearch( row, SearchMode.FindOfStartPos, null );
						if ( find < 0 ) {
								return false;
						}

						int rowmax = GetMainChildCount();
						int delpos = -1;
						int delcount = 0;

						for ( ; find < rowmax; find++ ) {
								row = ( CT_row )mainNodeList[find];
								// A row pushed past 1048575 is dropped together with every later
								// row, since the list is sorted. For ry 1048574 and count 3, the
								// new index 1048577 is out of range.
								if ( row.ry + count > 1048575 ) {
										// 範囲外の行を削除する
										delpos = find;
										delcount = rowmax - find;
										break;
								}
								row.ry += count;

								if ( row.r != null ) {
										row.r.value = ( row.ry + 1 ).ToString();
								}

								//セル
								foreach( CT_c c in row.mainNodeList ) {
										//行のため下に行づつずらす
										c.ry += count;
										if ( c.r == null ) {
												c.r = new XlsxBaseAttr();
										}
										// Each cell's ry and r name are rebuilt and relearned,
										// matching the row's one-based r set just above.
										c.r.value = new XlsxShared.Cells( c.rx, c.ry ).GetName();
										c.LearnAttribute( "r", null, c.r, true, -1 );
								}
						}

						if ( delcount != 0 ) {
								RemoveChild( delpos, delcount );
						}

						// モジュール更新
						this.SetModify();

						return true;
				}

				//行削除
				//    condense=false アドレスを変更しない。
				internal Boolean RowDelete( int ry, int count, Boolean condense ) {
						// CalcChainClear covers rows ry..ry+count-1 over all columns. Both this
						// and BlockClear run whatever the value of condense.
						CT_worksheet parentSheet = ( CT_worksheet )parent;

						parentSheet.xlsxSheetData.BlockClear( 0, ry, 16383, count );

						//CalcChain削除
						( ( CT_worksheet )parent ).xlsxBookData.CalcChainClear( ( CT_worksheet )parent, 0, ry, 16383, ry + count - 1 );

						if ( condense ) {
								//CalcChain更新
								( ( CT_worksheet )parent ).xlsxBookData.CalcChainChangeAddress( 0, ry, 0, count, 0, -count, parentSheet );

								//ブック情報 定義された名前の更新
								if ( ( ( CT_worksheet )parent ).xlsxBookData.workbook.definedNames != null ) {
										((CT_worksheet)parent).xlsxBookData.workbook.definedNames.ChangeAddress(0, ry, 0, count, 0, 0, parentSheet.ownSheetIndex);
								}

								// マージセルの更新
								if ( parentSheet.mergeCells != null ) {
										parentSheet.mergeCells.ChangeAddress( 0, ry, 0, count, 0, 0 );
								}

								// ハイパーリンクの更新
								if ( parentSheet.hyperlinks != null ) {
										parentSheet.hyperlinks.ChangeAddress( 0, ry, 0, count, 0, 0 );
								}

								// 名前付きセルを更新
								parentSheet.xlsxSheetData.varName.ChangeAddress( 0, ry, 0, count, 0, 0 );

								ChangeChartAddress( 0, ry, 0, count, 0, 0, parentSheet );

								//条件付き書式の更新
								parentSheet.xlsxSheetData.ChangeConditionalFomattingAddress( 0, ry, 0, count, 0, 0 );
						}

						CT_row row = new CT_row();
						row.ry = ry;

						int find = this.BinarySearch( row, SearchMode.FindOfStartPos, null );
						if ( find < 0 ) {
								return false;
						}

						int rowmax = this.GetMainChildCount();
						int delpos = -1;
						int delcount = 0;

						for ( ; find < rowmax; find++ ) {
								row = ( CT_row )this.mainNodeList[find];
								// Because rows are sorted, the rows below ry+count form one run
								// starting at delpos. For ry 2 and count 3 that is rows 2, 3 and
								// 4; with condense, a row at 7 becomes 4 with r "5". Without
								// condense, the remaining rows keep their indexes.
								if ( row.ry < ry + count ) {
										//削除
										if ( delpos < 0 ) {
												delpos = find;
										}
										delcount++;
								}
								else {
										if ( condense ) {
												if ( row.r != null ) {
														row.r.value = ( row.ry - count + 1 ).ToString();
												}
												row.ry -= count;

												//セル
												foreach( CT_c c in row.mainNodeList ) {
														c.ry -= count;
														if ( c.r == null ) {
																c.r = new XlsxBaseAttr();
														}
														c.r.value = new XlsxShared.Cells( c.rx, c.ry ).GetName();
														c.LearnAttribute( "r", null, c.r, true, -1 );
												}
										}
								}
						}

						if ( delcount != 0 ) {
								this.RemoveChild( delpos, delcount );
						}

						// モジュール更新
						this.SetModify();

						return true;
				}

				// グラフと画像の座標リストを更新する
				internal void ChangeChartAddress( int basex, int basey, int deleteXCount, int deleteYCount, int moveXCount, int moveYCount, CT_worksheet worksheet ) {
						// Nothing is done unless the sheet has drawing data with drawing
						// relationships.
						if ( ( worksheet.xlsxSheetData == null || worksheet.xlsxSheetData.xlsxDrawing == null ) || worksheet.xlsxSheetData.xlsxDrawing.drawingRelationships == null ) {
								return;
						}

						CT_Relationships relations = worksheet.xlsxSheetData.sheetRelationships;
						int relCnt = relations == null ? 0 : relations.GetMainChildCount();
						for( int k = 0; k < relCnt; ++k ) {
								CT_Relationship rel1 = ( CT_Relationship )relations.mainNodeList[ k ];
								uint no = 0;
								// For each sheet relationship of type Drawing, every Chart target
								// among the drawing's relationships is resolved to its package
								// entry and rewritten by DirectChangeChart. The same
								// drawingRelationships list is walked for each such sheet
								// relationship.
								if ( worksheet.xlsxBookData.GetRelationType( rel1.Type.value, ref no ) == XlsxRelationType.Drawing ) {
										CT_Relationships relations2 = worksheet.xlsxSheetData.xlsxDrawing.drawingRelationships;
										int relCnt2 = relations2.GetMainChildCount();
										for( int f = 0; f < relCnt2; ++f ) {
												CT_Relationship rel2 = ( CT_Relationship )relations2.mainNodeList[ f ];
												XmlsEntry entry = worksheet.xlsxBookData.SearchEntry( null, XlsxShared.RootPathConvert( rel2.Target.value, false ) );
												uint no2 = 0;
												XlsxRelationType type = worksheet.xlsxBookData.GetRelationType( rel2.Type.value, ref no2 );

												if ( entry != null && type == XlsxRelationType.Chart ) {
														DirectChangeChart directChart = new DirectChangeChart();
														directChart.ChangeCtrlAddress( entry, worksheet.xlsxBookData, worksheet.ownSheetIndex, basex, basey, deleteXCount, deleteYCount, moveXCount, moveYCount, true );
												}
										}
								}
						}

						// 動的チャートと画像をチェックする
						if ( (worksheet.xlsxSheetData.xlsxDrawing != null) && (worksheet.xlsxSheetData.xlsxDrawing.chartValueList.Count > 0) ) {
								// Charts held in the drawing's chartValueList are then shifted
								// with the same arguments.
								worksheet.xlsxSheetData.xlsxDrawing.ChangeAddress( worksheet.ownSheetIndex, basex, basey, deleteXCount, deleteYCount, moveXCount, moveYCount, true );
						}
				}

				//行高の取得
				internal Boolean GetRowHeight( int sy, ref double rowHeight ) {
						CT_row row = this.SelectRow( sy, false );
						if ( row == null ) {
								return false;
						}

						// A valid hidden attribute reports a height of 0 and true, taking
						// precedence over ht.
						if ( XlsxBaseAttr.IsValid( row.hidden ) ) {
								// 非表示
								rowHeight = 0;
								return true;
						}

						if ( XlsxBaseAttr.IsValid( row.ht ) ) {
								// ht is parsed with the invariant culture. If parsing fails,
								// TryParse leaves rowHeight at 0 and the method still returns
								// true. Without a row or a valid ht, the result is false and
								// rowHeight is untouched.
								double.TryParse( row.ht.value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out rowHeight );
								return true;
						}

						return false;
				}

				//行高の設定
				// 0で非表示。
				internal Boolean SetRowHeight( int sy, double rowHeight ) {
						// Negative heights and rows outside 0..1048575 are rejected; a valid
						// request creates the row if needed.
						if ( rowHeight < 0 ) {
								return false;
						}

						if ( sy < 0 || sy > 1048575 ) {
								return false;
						}

						CT_row row = this.SelectRow( sy, true );
						if ( row == null ) {
								return false;
						}

						// A height of 0 only sets hidden to "1" and returns, leaving ht as it was.
						// Any positive height removes hidden first.
						if ( rowHeight == 0 ) {
								// 非表示
								if ( row.hidden == null ) {
										row.hidden = new XlsxBaseAttr();
								}

								if ( row.hidden.value != "1" ) {
										row.hidden.value = "1";
										row.LearnAttribute( "hidden", null, row.hidden, false, -1 );
								}

								return true;
						}
						else {
								if ( row.hidden != null ) {
										//除去
										row.RemoveAttribute( "hidden" );
										row.hidden = null;
								}
						}

						if ( row.ht == null ) {
								row.ht = new XlsxBaseAttr();
						}

						if ( row.customHeight == null ) {
								row.customHeight = new XlsxBaseAttr();
						}

						// find and custom record whether ht and customHeight were invalid before
						// this call. A new ht learns both attributes, while an existing ht with a
						// new customHeight learns only that one; existing attributes just get
						// their values replaced.
						bool find = !XlsxBaseAttr.IsValid( row.ht );
						row.ht.value = rowHeight.ToString();
						bool custom = !XlsxBaseAttr.IsValid( row.customHeight );
						row.customHeight.value = "1";

						if ( find ) {
								//学習
								row.LearnAttribute( "ht", null, row.ht, false, -1 );
								row.LearnAttribute( "customHeight", null, row.customHeight, false, -1 );
						}
						else if ( custom ) {
								//カスタムの学習
								row.LearnAttribute( "customHeight", null, row.customHeight, false, -1 );
						}

						return true;
				}

				//行のXfNoを取得する。
				internal int GetRowXfNo( int sy ) {
						CT_row row = this.SelectRow( sy, false );
						// -1 means there is no row or no valid s attribute; an unparsable s gives
						// 0.
						if ( row == null || ! XlsxBaseAttr.IsValid( row.s ) ) {
								return -1;
						}

						int xno = 0;
						int.TryParse( row.s.value, out xno );
						return xno;
				}

				// コントロールのshapeIdを更新する
				internal void SetShapeId( int shapeId ) {
						// base_id is shapeId rounded down to a multiple of 1024, plus 1025. For
						// shapeId 1030 that gives 2049, so the controls receive 2049, 2050 and so
						// on, in child order.
						int child_cnt = 0;
						// normalize shapeId
						int base_id = (( shapeId / 1024 ) + 1) * 1024 + 1;

						// 既存設定値更新
						CT_controls controls = ((CT_worksheet)parent).alternateContent.choice.controls;
						child_cnt = controls.childNodeList.Count;
						if ( child_cnt > 0 ) {
								for ( int i = 0; i < child_cnt; i++ ) {
										((CT_AlternateContent)controls.childNodeList[i].customClass).choice.control.shapeId.value = ( base_id + i ).ToString();
								}
						}
				}
		}
}
