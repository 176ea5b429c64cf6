/*
 * Holds one worksheet drawing part in memory: the parsed drawing tree (wsDr), its relationships
 * part, a flat table of the drawn objects, and the charts the drawing refers to. GetElementData
 * parses the drawing XML. LoadRelationships resolves each relationship to a package entry and
 * builds an XlsxChartValue for each chart. LoadDrawTableAll then walks every anchor, turns
 * pictures, shapes, connectors, graphic frames and groups into XlsxDrawValue records, and ties
 * graphic frames to charts by position, so relationships must be loaded first. CopyRelationFile
 * clones another drawing's related files and charts under new serial names, and SetElementData
 * writes the tree, the relationships and every chart back to their entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace JalvoRia.Xlsx
{
    internal class XlsxDrawing : XlsxDisposable
    {
        /// <summary>
        /// Parsed root of the drawing XML. It is null until GetElementData runs and after Dispose,
        /// and the load and image methods return false or null while it is null.
        /// </summary>
        internal CT_wsDr wsDr;
        /// <summary>
        /// Flat table rebuilt by LoadDrawTableAll, with one entry per object read successfully.
        /// Members of a group follow their group entry, and a chart's drawValueIndex points into
        /// this list.
        /// </summary>
        internal List<XlsxDrawValue> drawValueList = new List<XlsxDrawValue>();
        /// <summary>
        /// One entry per chart relationship, in relationship order. LoadRelationships rebuilds it
        /// and CopyRelationFile appends to it. Dispose does not clear it.
        /// </summary>
        internal List<XlsxChartValue> chartValueList = new List<XlsxChartValue>();
        /// <summary>
        /// Owning workbook data. It is used to search, append and copy package entries and to
        /// register content types, so it must be set before LoadRelationships, CreateRelationFile
        /// or CopyRelationFile runs.
        /// </summary>
        internal XlsxBookData xlsxBookData;
        /// <summary>
        /// Parsed relationships of this drawing. GetDrawData_Picture and GetDrawData_blipFill look
        /// up image data through it, so it must be loaded before the draw table is built when
        /// pictures or blip fills are present.
        /// </summary>
        internal CT_Relationships drawingRelationships;
        /// <summary>
        /// Package entry of the drawing itself; its fullName is the base from which the
        /// relationships file name is derived.
        /// </summary>
        internal XmlsEntry xmlsEntry;
        /// <summary>
        /// Package entry that holds the relationships XML. SetElementData writes relationships only
        /// when this entry and drawingRelationships are both set.
        /// </summary>
        internal XmlsEntry relsXmlsEntry;
        internal int maxId;
        /// <summary>
        /// Passed by reference to GetRelationType for every relationship read in LoadRelationships,
        /// so after loading it holds whatever that call last left in it.
        /// </summary>
        internal uint validEntryFlags;
        /// <summary>
        /// Highest chart id seen in LoadRelationships and CopyRelationFile. ChartTableDispose does
        /// not reset it, so it never decreases during this object's life.
        /// </summary>
        internal int maxChartId;
        /// <summary>
        /// Index of the next chart in chartValueList to be paired with a graphic frame. Only
        /// ChartTableDispose resets it, so a second LoadDrawTableAll without a new
        /// LoadRelationships continues pairing from where the previous pass stopped.
        /// </summary>
        private int chartPosition;

        /// <summary>
        /// Leaves wsDr null. GetElementData must be called before any load method can do anything.
        /// </summary>
        public XlsxDrawing()
        {
        }

        /// <summary>
        /// Parses the drawing XML at once from the reader.
        /// </summary>
        public XlsxDrawing(XmlReader reader)
        {
            GetElementData(reader);
        }

        /// <summary>
        /// Runs its body once, guarded by the disposed flag. With disposing false it only sets the
        /// flag. With true it drops the tree and relationships and empties drawValueList, but
        /// leaves chartValueList and the entries as they are.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(!disposed)
            {
                if(disposing)
                {
                    wsDr = null;
                    drawingRelationships = null;
                    TableDispose();
                }
                disposed = true;
            }
        }

        /// <summary>
        /// Nulls each slot before clearing the list. It does not touch chartValueList or
        /// chartPosition.
        /// </summary>
        private void TableDispose()
        {
            for(int count = drawValueList.Count, i = 0; (i < count); i++)
            {
                drawValueList[i] = null;
            }

            drawValueList.Clear();
            return;
        }

        /// <summary>
        /// Empties the chart list and rewinds chartPosition, so the next draw-table load pairs
        /// graphic frames with charts starting from the first chart again.
        /// </summary>
        private void ChartTableDispose()
        {
            for(int count = chartValueList.Count, i = 0; (i < count); i++)
            {
                chartValueList[i] = null;
            }

            chartValueList.Clear();
            chartPosition = 0;
            return;
        }

        /// <summary>
        /// Replaces any earlier tree with a new one read from the reader. The result is always
        /// true.
        /// </summary>
        internal bool GetElementData(XmlReader reader)
        {
            wsDr = new CT_wsDr(reader, null);
            return (true);
        }

        /// <summary>
        /// Writes the drawing tree into the given entry, then the relationships into relsXmlsEntry
        /// with that entry's own namespace, then each chart into its own entry. The result is
        /// always false, so a caller cannot tell from it whether anything was written.
        /// </summary>
        internal bool SetElementData(XmlsEntry entry, XlsxXml xml, string namespaceURI)
        {
            if(wsDr != null)
            {
                wsDr.SetElementData(entry, xml, namespaceURI);
            }
            if((relsXmlsEntry != null) && (drawingRelationships != null))
            {
                drawingRelationships.SetElementData(relsXmlsEntry, relsXmlsEntry.xlsxXml, relsXmlsEntry.xlsxXml.namespaceURI);
            }
            if((chartValueList != null) && (chartValueList.Count > 0))
            {
                foreach(XlsxChartValue chart in chartValueList)
                {
                    chart.SetElementData(chart.xmlsEntry, chart.xmlsEntry.xlsxXml, chart.xmlsEntry.xlsxXml.namespaceURI);
                }
            }

            return (false);
        }

        /// <summary>
        /// Rebuilds drawValueList from scratch on each call. It returns false only when no tree is
        /// loaded; a drawing without anchors still returns true with an empty table.
        /// </summary>
        internal bool LoadDrawTableAll()
        {
            TableDispose();

            if(wsDr == null)
            {
                return (false);
            }

            for(int count = wsDr.GetMainChildCount(), i = 0; (i < count); i++)
            {
                CT_twoCellAnchor child = new CT_twoCellAnchor();
                string nodeName = (wsDr.mainNodeList[i]).nodeName;
                // Only these two anchor names are read; any other top-level node is skipped. A
                // one-cell anchor is cast to CT_twoCellAnchor as well, so the parser must
                // represent both kinds with that type.
                if((nodeName == "xdr:twoCellAnchor") ||
                   (nodeName == "xdr:oneCellAnchor"))
                {
                    child = (CT_twoCellAnchor)wsDr.mainNodeList[i];
                    // The result is ignored, so an anchor without a from position simply adds
                    // nothing to the table.
                    LoadDrawTableSingle(child);
                }
            }

            return (true);
        }

        // drawingRelationships Load at Save.
        internal bool LoadRelationships()
        {
            // Cleared first so that, when no relationships entry exists, relsXmlsEntry stays null
            // and SetElementData skips writing relationships.
            relsXmlsEntry = null;
            XlsxBookData b_lsxBookData = xlsxBookData;

            // The relationships entry name is derived from the drawing's own full name.
            InternalFileName ifn = new InternalFileName(xmlsEntry.fullName);
            string name = ifn.GetRelationsipsFileName();

            XmlsEntry entry = b_lsxBookData.SearchEntry(null, name);
            // Returning here leaves the previous chart list, chartPosition and
            // drawingRelationships untouched.
            if(entry == null)
            {
                return (false);
            }
            // Chart state is reset only once a relationships entry has been found.
            ChartTableDispose();
            relsXmlsEntry = entry;
            drawingRelationships = new CT_Relationships(relsXmlsEntry.xlsxXml.reader, null);
            for(int count = drawingRelationships.GetMainChildCount(), i = 0; (i < count); i++)
            {
                CT_Relationship child = (CT_Relationship)drawingRelationships.mainNodeList[i];
                // Each relationship gets its target package entry attached. Pictures and blip
                // fills later read image bytes through this entry, and it stays null when the
                // target is not in the package.
                child.xmlsEntry = b_lsxBookData.SearchEntry(null, XlsxShared.RootPathConvert(child.Target.value, false));
                // Only chart relationships become XlsxChartValue objects. Every other type is kept
                // only as a resolved relationship in drawingRelationships.
                XlsxRelationType relType = b_lsxBookData.GetRelationType(child.Type.value, ref validEntryFlags);
                if(relType == XlsxRelationType.Chart)
                {
                    // 切り離しのための処理.
                    XlsxChartValue chartValue = new XlsxChartValue(child.xmlsEntry.xlsxXml.reader);
                    // The chart shares this drawing's book data and its own target entry, and the
                    // book's strict flag is copied onto the chart's XML before its relationships
                    // and table are loaded.
                    chartValue.xlsxBookData = xlsxBookData;
                    chartValue.xmlsEntry = child.xmlsEntry;
                    chartValue.xmlsEntry.xlsxXml.isStrict = xlsxBookData.isStrict;

                    // RelationFile の読み込み.
                    chartValue.LoadRelationships();

                    // charts/chart?.xml に記述された Table部分を解析.
                    chartValue.LoadChartTable();

                    // Keeps the running maximum, for example ids 3, 7 and 5 leave maxChartId at 7
                    // if it started lower.
                    if(maxChartId < chartValue.id)
                    {
                        maxChartId = chartValue.id;
                    }
                    // Charts are appended in relationship order. LoadDrawTableSingleSub pairs them
                    // with graphic frames purely by position and never compares relationship ids.
                    chartValueList.Add(chartValue);
                }
            }
            return (true);
        }

        /// <summary>
        /// Appends a new relationships entry named after this drawing, seeded from the
        /// XlsxInitial.Relationships template, and records it in relsXmlsEntry. The parsed tree is
        /// marked modified so that it is written out later. The caller stores the returned tree;
        /// this method does not check for an existing entry.
        /// </summary>
        internal CT_Relationships CreateRelationFile()
        {
            InternalFileName ifn = new InternalFileName(xmlsEntry.fullName);
            string relsName = ifn.GetRelationsipsFileName();

            XlsxBookData b_lsxBookData = xlsxBookData;
            XmlsEntry entryRelation = b_lsxBookData.AppendEntry(relsName, null, XlsxInitial.Relationships);
            this.relsXmlsEntry = entryRelation;
            CT_Relationships ctRelationShips = new CT_Relationships(relsXmlsEntry.xlsxXml.reader, null);
            ctRelationShips.SetModify();
            return (ctRelationShips);
        }
        
        /// <summary>
        /// Rebuilds this drawing's relationships from sourceDrawing, whose drawingRelationships
        /// must already be loaded. Each target found in the package is copied under a new serial
        /// name. Charts additionally get their sheet references rewritten, their own relationships
        /// copied, and the copy loaded into chartValueList. The result is always true.
        /// </summary>
        internal bool CopyRelationFile(XlsxDrawing sourceDrawing, int sourceSheetId, int destinationSheetId)
        {
            // create new RelationFile.
            // source に生成されている CT_Relationship.xxxxx データをトレースし、同じものを生成する.
            this.drawingRelationships = CreateRelationFile();
            XlsxBookData b_lsxBookData = xlsxBookData;
            CT_Relationships ctRelationsips = sourceDrawing.drawingRelationships;
            for(int count = ctRelationsips.GetMainChildCount(), i = 0; (i < count); i++)
            {
                CT_Relationship child = (CT_Relationship)ctRelationsips.mainNodeList[i];

                // A source relationship whose target is not found in the package is skipped
                // entirely, so the new drawing has no relationship for it.
                XmlsEntry iEntry = b_lsxBookData.SearchEntry(null, XlsxShared.RootPathConvert(child.Target.value, false));
                uint entryFlag = 0;
                // Only the relation type is used here; the flags written into entryFlag are
                // discarded.
                XlsxRelationType relType = b_lsxBookData.GetRelationType(child.Type.value, ref entryFlag);
                if(iEntry != null)
                {
                    // ChangeTargetFileName with -1 gives the name passed to GetNextSerial, and the
                    // same helper with the returned serial gives the new target name. This keeps
                    // the copy from colliding with existing files.
                    int serial = b_lsxBookData.baseXlsxZip.GetNextSerial(XlsxShared.RootPathConvert(XlsxShared.ChangeTargetFileName(child.Target.value, -1), false));
                    string changeFileName = XlsxShared.ChangeTargetFileName(child.Target.value, serial);

                    // Relationship import.
                    CT_Relationship relationship = this.drawingRelationships.Import(child, changeFileName);

                    // The target file is duplicated under the new name, and the imported
                    // relationship is pointed at the copy rather than at the source file.
                    XmlsEntry newEntry = b_lsxBookData.CopyEntry(XlsxShared.RootPathConvert(changeFileName, false), iEntry);
                    relationship.xmlsEntry = newEntry;

                    // For non-chart targets, such as images, copying the file and the relationship
                    // is all that happens.
                    if(relType == XlsxRelationType.Chart)
                    {
                        // Registers a content type override for the copied chart so the package
                        // declares its part type.
                        b_lsxBookData.contentTypes.CreateOverrideOfficedocument(XlsxShared.RootPathConvert(newEntry.fullName, true), ".drawingml.chart+xml");
                        // 名前を差し替える.
                        DirectChangeChart directChange = new DirectChangeChart();
                        // Rewrites sheet references inside the copied chart from the source sheet
                        // id to the destination sheet id, before the copy is parsed below.
                        directChange.ChangeSheetName(newEntry, this.xlsxBookData, sourceSheetId, destinationSheetId);

                        // _rels/chart?.xml.rels の内部を変えるため.
                        InternalFileName ifn = new InternalFileName(iEntry.fullName);
                        // Name of the source chart's own relationships file, derived from the
                        // source chart entry.
                        string setRelationFile = ifn.GetRelationsipsFileName();
                        XmlsEntry iRelationEntry = b_lsxBookData.SearchEntry(null, setRelationFile);
                        // When the source chart has no relationships file, the rest of the chart
                        // handling is skipped. In that case the copied chart is not loaded into
                        // chartValueList and maxChartId is unchanged.
                        if(iRelationEntry != null)
                        {
                            // EndElement の場合 Attach させてしまうと、
                            // ネームスペースを取得できない.
                            if(iRelationEntry.xlsxXml.reader.NodeType == XmlNodeType.EndElement)
                            {
                                // A new reader is built over the entry's raw bytes because the old
                                // reader is already at an end element. Comments and processing
                                // instructions are ignored, and the namespace is read after
                                // Attach.
                                XmlReaderSettings xmlSettings = new XmlReaderSettings();
                                xmlSettings.IgnoreComments = true;
                                xmlSettings.IgnoreProcessingInstructions = true;

                                iRelationEntry.xlsxXml.reader = XmlReader.Create(new MemoryStream(iRelationEntry.fileData), xmlSettings);
                                iRelationEntry.xlsxXml.Attach();
                                iRelationEntry.xlsxXml.namespaceURI = iRelationEntry.xlsxXml.reader.NamespaceURI;
                            }

                            // The new chart relationships file is named after the copied chart,
                            // not the source chart.
                            ifn = new InternalFileName(newEntry.fullName);
                            setRelationFile = ifn.GetRelationsipsFileName();
                            XmlsEntry newRelationEntry = b_lsxBookData.AppendEntry(setRelationFile, null, XlsxInitial.Relationships);
                            // Same reader rebuild as for the source relationships, applied to the
                            // freshly appended template entry so that its namespace can be
                            // captured.
                            if(newRelationEntry.xlsxXml.reader.NodeType == XmlNodeType.EndElement)
                            {
                                XmlReaderSettings xmlSettings = new XmlReaderSettings();
                                xmlSettings.IgnoreComments = true;
                                xmlSettings.IgnoreProcessingInstructions = true;

                                newRelationEntry.xlsxXml.reader = XmlReader.Create(new MemoryStream(newRelationEntry.fileData), xmlSettings);
                                newRelationEntry.xlsxXml.Attach();
                                newRelationEntry.xlsxXml.namespaceURI = newRelationEntry.xlsxXml.reader.NamespaceURI;
                            }
                            // Parses the new, template-based relationships file and marks it
                            // modified so that it is serialized below.
                            CT_Relationships ctRelationShips = new CT_Relationships(newRelationEntry.xlsxXml.reader, null);
                            ctRelationShips.SetModify();

                            // The source chart's relationships are parsed again from the rebuilt
                            // reader and walked one by one.
                            CT_Relationships chartCtRelationShips = new CT_Relationships(iRelationEntry.xlsxXml.reader, null);
                            for(int chartCount = chartCtRelationShips.GetMainChildCount(), chartI = 0;
                                (chartI < chartCount); chartI++)
                            {
                                CT_Relationship chartChild = (CT_Relationship)chartCtRelationShips.mainNodeList[chartI];
                                string chartChildTarget = chartChild.Target.value;
                                // Relationships with an empty target are not copied.
                                if(string.IsNullOrEmpty(chartChildTarget) == false)
                                {
                                    // A bare file name, one without a slash, is resolved against
                                    // the directory of the source chart's entry before it is
                                    // looked up.
                                    if(chartChildTarget.Contains("/") == false)
                                    {
                                        chartChildTarget = Path.GetDirectoryName(iEntry.fullName) + "/" + chartChildTarget;
                                    }
                                    // Children whose target is not in the package are dropped from
                                    // the copied chart relationships.
                                    chartChild.xmlsEntry = b_lsxBookData.SearchEntry(null, XlsxShared.RootPathConvert(chartChildTarget, false));
                                    if(chartChild.xmlsEntry != null)
                                    {
                                        uint chartEntryFlag = 0;
                                        XlsxRelationType chartRelType = b_lsxBookData.GetRelationType(chartChild.Type.value, ref chartEntryFlag);
                                        // Only four relation types are carried over: user shapes,
                                        // color style, style and image. Any other chart
                                        // relationship is left out of the copy.
                                        if(chartRelType == XlsxRelationType.ChartUserShapes)
                                        {
                                            // Chart関係は、子要素でもフォルダが分かれているので、実際に使用しているdirectory[xl/drawings/drawing?.xml]を作成する.

                                            int chartSerial = b_lsxBookData.baseXlsxZip.GetNextSerial("xl/drawings/drawing");
                                            // The serial for chart user shapes comes from the
                                            // drawings folder, and the renamed target is imported
                                            // into the new chart relationships.
                                            string changeChartFileName = XlsxShared.ChangeTargetFileName(chartChild.Target.value, chartSerial);

                                            // Relationship import.
                                            CT_Relationship chartRelationship = ctRelationShips.Import(chartChild, changeChartFileName);
                                            chartRelationship.SetModify();

                                            XmlsEntry xImageEntry = b_lsxBookData.CopyEntry(XlsxShared.RootPathConvert(changeChartFileName, false), chartChild.xmlsEntry);
                                            chartRelationship.xmlsEntry = xImageEntry;
                                            chartRelationship.xmlsEntry.xlsxXml = chartChild.xmlsEntry.xlsxXml;

                                            // The content type override path is built from the
                                            // same serial, in the drawings folder.
                                            string fileName = string.Format("/xl/drawings/drawing{0}.xml", chartSerial);
                                            b_lsxBookData.contentTypes.CreateOverrideOfficedocument(fileName, ".drawingml.chartshapes+xml");
                                        }
                                        if(chartRelType == XlsxRelationType.ChartColorStyle)
                                        {
                                            // Color-style parts get their own serial sequence, so
                                            // a copy gets the next free colors number.
                                            int chartSerial = b_lsxBookData.baseXlsxZip.GetNextSerial("xl/charts/colors");
                                            string changeChartFileName = XlsxShared.ChangeTargetFileName(chartChild.Target.value, chartSerial);

                                            // Relationship import.
                                            CT_Relationship chartRelationship = ctRelationShips.Import(chartChild, changeChartFileName);
                                            chartRelationship.SetModify();

                                            // A bare renamed target is prefixed with the source
                                            // chart's directory so the copy is created beside the
                                            // other chart parts.
                                            string xxStr = changeChartFileName;
                                            if(xxStr.Contains("/") == false)
                                            {
                                                xxStr = Path.GetDirectoryName(iEntry.fullName) + "/" + xxStr;
                                            }
                                            XmlsEntry xImageEntry = b_lsxBookData.CopyEntry(XlsxShared.RootPathConvert(xxStr, false), chartChild.xmlsEntry);
                                            chartRelationship.xmlsEntry = xImageEntry;
                                            chartRelationship.xmlsEntry.xlsxXml = chartChild.xmlsEntry.xlsxXml;

                                            // [OfficeDocument]
                                            string fileName = string.Format("/xl/charts/colors{0}.xml", chartSerial);
                                            // Registers the copied color-style part under the path
                                            // built from its serial.
                                            b_lsxBookData.contentTypes.CreateOverrideOfficedocument(fileName, ".chartcolorstyle+xml");
                                        }
                                        if(chartRelType == XlsxRelationType.ChartStyle)
                                        {
                                            // Style parts follow the same steps as color styles,
                                            // with their own serial sequence and content type.
                                            int chartSerial = b_lsxBookData.baseXlsxZip.GetNextSerial("xl/charts/style");
                                            string changeChartFileName = XlsxShared.ChangeTargetFileName(chartChild.Target.value, chartSerial);

                                            // Relationship import.
                                            CT_Relationship chartRelationship = ctRelationShips.Import(chartChild, changeChartFileName);
                                            chartRelationship.SetModify();

                                            string xxStr = changeChartFileName;
                                            if(xxStr.Contains("/") == false)
                                            {
                                                xxStr = Path.GetDirectoryName(iEntry.fullName) + "/" + xxStr;
                                            }                                            
                                            XmlsEntry xImageEntry = b_lsxBookData.CopyEntry(XlsxShared.RootPathConvert(xxStr, false), chartChild.xmlsEntry);
                                            chartRelationship.xmlsEntry = xImageEntry;
                                            // The relationship is tied to the copied entry and to
                                            // that entry's own XML object.
                                            chartRelationship.xmlsEntry.xlsxXml = xImageEntry.xlsxXml;

                                            string fileName = string.Format("/xl/charts/style{0}.xml", chartSerial);
                                            // Registers the copied style part under the path built
                                            // from its serial.
                                            b_lsxBookData.contentTypes.CreateOverrideOfficedocument(fileName, ".chartstyle+xml");
                                        }
                                        // Images are not duplicated. The new relationship keeps
                                        // the original target and entry, so the source chart and
                                        // its copy refer to the same image file.
                                        if(chartRelType == XlsxRelationType.Image)
                                        {
                                            CT_Relationship chartRelationship = ctRelationShips.Import(chartChild, chartChild.Target.value);
                                            chartRelationship.SetModify();
                                            chartRelationship.xmlsEntry = chartChild.xmlsEntry;
                                            chartRelationship.xmlsEntry.xlsxXml = chartChild.xmlsEntry.xlsxXml;
                                        }
                                    }
                                }
                            }

                            // Writes the new chart relationships into newRelationEntry in memory.
                            // This happens before the copied chart is parsed below and runs its
                            // own LoadRelationships.
                            ctRelationShips.SetDefaultElementDataOnMemory(newRelationEntry, newRelationEntry.xlsxXml, newRelationEntry.xlsxXml.namespaceURI);
                            ctRelationShips = null;

                            // newEntry.xlsxXml,Attach() は処理が重いため、Chart.xml 入れ替え後に行う仕様を継承するため.
                            if(newEntry.xlsxXml.reader.NodeType == XmlNodeType.EndElement)
                            {
                                XmlReaderSettings xmlSettings = new XmlReaderSettings();
                                xmlSettings.IgnoreComments = true;
                                xmlSettings.IgnoreProcessingInstructions = true;

                                newEntry.xlsxXml.reader = XmlReader.Create(new MemoryStream(newEntry.fileData), xmlSettings);
                                newEntry.xlsxXml.Attach();
                                newEntry.xlsxXml.namespaceURI = newEntry.xlsxXml.reader.NamespaceURI;
                            }

                            // 切り離しのための処理.
                            // XlsxBaseObject Read > charts/chart?.xml.
                            XlsxChartValue xlsxChartValue = new XlsxChartValue(newEntry.xlsxXml.reader);
                            // The copy is set up like a chart found by LoadRelationships: shared
                            // book data, its new entry, the book's strict flag, then its
                            // relationships and chart table are loaded.
                            xlsxChartValue.xlsxBookData = xlsxBookData;
                            xlsxChartValue.xmlsEntry = newEntry;
                            xlsxChartValue.xmlsEntry.xlsxXml.isStrict = xlsxBookData.isStrict;

                            // RelationFile の読み込み.
                            xlsxChartValue.LoadRelationships();

                            // charts/chart?.xml に記述された Table部分を解析.
                            xlsxChartValue.LoadChartTable();

                            // Keeps maxChartId as the highest id among loaded and copied charts.
                            if(this.maxChartId < xlsxChartValue.id)
                            {
                                this.maxChartId = xlsxChartValue.id;
                            }
                            // Copied charts are appended after any existing ones, so positional
                            // pairing with graphic frames follows this order too.
                            this.chartValueList.Add(xlsxChartValue);
                        }
                    }
                }
            }
            return (true);
        }

        /// <summary>
        /// Builds a template holding the anchor's from and to cells, offsets and print flag. The
        /// template itself is never added to the table; each object found under the anchor copies
        /// these values. An anchor without a from position is rejected.
        /// </summary>
        internal bool LoadDrawTableSingle(CT_twoCellAnchor child)
        {
            XlsxDrawValue drawValue = new XlsxDrawValue();

            if(child.from == null)
            {
                return (false);
            }
            // TryParse writes 0 when the text is not an integer, so a bad col or row becomes cell
            // 0 rather than failing.
            int.TryParse(child.from.col.nodeValue, out drawValue.from.col);
            int.TryParse(child.from.colOff.nodeValue, out drawValue.from.colOff);
            int.TryParse(child.from.row.nodeValue, out drawValue.from.row);
            int.TryParse(child.from.rowOff.nodeValue, out drawValue.from.rowOff);

            // A one-cell anchor has no to element, so the template's to keeps its default values.
            if(child.to != null)
            {
                int.TryParse(child.to.col.nodeValue, out drawValue.to.col);
                int.TryParse(child.to.colOff.nodeValue, out drawValue.to.colOff);
                int.TryParse(child.to.row.nodeValue, out drawValue.to.row);
                int.TryParse(child.to.rowOff.nodeValue, out drawValue.to.rowOff);
            }

            // [clientData]
            foreach(XlsxBase nodeEntry in child.mainNodeList)
            {
                if(nodeEntry.nodeName.Equals("xdr:clientData"))
                {
                    foreach(XlsxBaseAttr attributeEntry in nodeEntry.attributeList)
                    {
                        if(attributeEntry.name.Equals("fPrintsWithSheet"))
                        {
                            if((attributeEntry.value == "0") ||
                               (attributeEntry.value == "false"))
                            {
                                drawValue.fPrintsWithSheet = false;
                            }
                        }
                    }
                }
            }

            // Each anchor child is wrapped in a DrawParam at group level 0. Children that are not
            // one of the five handled draw types are rejected by the sub-method and add nothing.
            for(int count = child.GetMainChildCount(), i = 0; (i < count); i++)
            {
                DrawParam drawParam = new DrawParam((XlsxBaseDrw)child.mainNodeList[i]);
                LoadDrawTableSingleSub(drawParam, drawValue, 0);
            }

            // The anchor's sp property is read through its own DrawParam as well, after the child
            // loop.
            if(child.sp != null)
            {
                DrawParam drawParam = new DrawParam(child.sp);
                LoadDrawTableSingleSub(drawParam, drawValue, 0);
            }

            return (true);
        }

        /// <summary>
        /// Reads one object, adds it to drawValueList, and recurses into group members. The
        /// object's kind comes from the optionParam of its base node. groupLevel is 0 for anchor
        /// children and one higher for each enclosing group.
        /// </summary>
        internal bool LoadDrawTableSingleSub(DrawParam drawParam, XlsxDrawValue orgDrawValue, int groupLevel)
        {
            bool setFlag = false;
            XlsxDrawValue drawValueM = new XlsxDrawValue();
            drawValueM.DrawType = drawParam.baseDrw.optionParam;
            switch(drawValueM.DrawType)
            {
            case XlsxDrawType.Picture:
                setFlag = GetDrawData_Picture(drawValueM, drawParam);
                break;

            case XlsxDrawType.Shape:
                setFlag = GetDrawData_Shape(drawValueM, drawParam);
                break;

            case XlsxDrawType.Connect:
                setFlag = GetDrawData_Connection(drawValueM, drawParam);
                break;

            case XlsxDrawType.GraphicFrame:
                setFlag = GetDrawData_GraphicFrame(drawValueM, drawParam);
                break;

            case XlsxDrawType.Group:
                setFlag = GetDrawData_Group(drawValueM, drawParam);
                break;

            // Unknown kinds are skipped, and so is any subtree beneath them.
            default:
                return (false);
            }

            // A rejected object, for example one whose id is missing or not positive, is not
            // added. For a group this also drops all of its members, because the recursion below
            // is never reached.
            if(setFlag == false)
            {
                return (false);
            }

            XlsxDrawValue drawValue = new XlsxDrawValue();
            drawValue = drawValueM;
            // Every object, even one nested deep inside groups, takes the outer anchor's from and
            // to positions and print flag.
            drawValue.to = orgDrawValue.to;
            drawValue.from = orgDrawValue.from;
            drawValue.GroupLevelNo = groupLevel;
            drawValue.fPrintsWithSheet = orgDrawValue.fPrintsWithSheet;
            drawValueList.Add(drawValue);

            // chart のデータを共通処理に統合するため.
            if((drawValueM.DrawType == XlsxDrawType.GraphicFrame) &&
               (chartValueList.Count > chartPosition))
            {
                chartValueList[chartPosition].drawValueIndex = drawValueList.Count - 1;
                chartPosition++;
            }

            // Group members are visited after the group entry has been added, so the list is in
            // pre-order: the group first, then its members at groupLevel plus one.
            if(drawValueM.DrawType == XlsxDrawType.Group)
            {
                for(int count = drawParam.grpSp.GetMainChildCount(), i = 0; (i < count); i++)
                {
                    DrawParam drawParam1 = new DrawParam((XlsxBaseDrw)drawParam.grpSp.mainNodeList[i]);
                    LoadDrawTableSingleSub(drawParam1, orgDrawValue, groupLevel + 1);
                }
            }
            return (true);
        }

        /// <summary>
        /// Accepts a picture only when it has a positive id, a blip with an embed id, and shape
        /// properties. If no relationship carries that id, the picture is still accepted, only
        /// without file data. If a relationship is found but has no entry or no bytes, the picture
        /// is rejected.
        /// </summary>
        private bool GetDrawData_Picture(XlsxDrawValue drawValue, DrawParam drawParam)
        {
            if(drawParam.pic == null)
            {
                return (false);
            }
            if(drawParam.pic.nvPicPr == null)
            {
                return (false);
            }
            if(drawParam.pic.nvPicPr.cNvPr == null)
            {
                return (false);
            }
            if(XlsxBaseAttr.IsValid(drawParam.pic.nvPicPr.cNvPr.id))
            {
                // A missing or non-numeric id leaves or writes 0, and the check below then rejects
                // the picture.
                int.TryParse(drawParam.pic.nvPicPr.cNvPr.id.value, out drawValue.id);
            }
            if(drawValue.id <= 0)
            {
                return (false);
            }
            if(XlsxBaseAttr.IsValid(drawParam.pic.nvPicPr.cNvPr.name))
            {
                drawValue.name = drawParam.pic.nvPicPr.cNvPr.name.value;
            }
            if(XlsxBaseAttr.IsValid(drawParam.pic.nvPicPr.cNvPr.descr))
            {
                drawValue.descr = drawParam.pic.nvPicPr.cNvPr.descr.value;
            }
            if(drawParam.pic.blipFill == null)
            {
                return (false);
            }
            if(drawParam.pic.blipFill.blip == null)
            {
                return (false);
            }
            if(!XlsxBaseAttr.IsValid(drawParam.pic.blipFill.blip.r_embed))
            {
                return (false);
            }
            string rid = drawParam.pic.blipFill.blip.r_embed.value;
            int i = 0;
            CT_Relationship ctRelationship = drawingRelationships.SelectId(rid, ref i);
            if(ctRelationship != null)
            {
                if(ctRelationship.xmlsEntry == null)
                {
                    return (false);
                }
                // Copies the image's package path, bytes and size from the resolved entry, so
                // these values depend on LoadRelationships having attached entries to the
                // relationships.
                drawValue.fileName = ctRelationship.xmlsEntry.fullName;
                drawValue.pEntry = ctRelationship.xmlsEntry.fileData;
                drawValue.dwSize = ctRelationship.xmlsEntry.fileDataSize;
                if(drawValue.pEntry == null)
                {
                    return (false);
                }
            }

            // [spPr]
            if(drawParam.pic.spPr == null)
            {
                return (false);
            }
            // Only placement and flip are read for pictures; geometry, fill and line are not.
            GetDrawData_xfrm(drawParam.pic.spPr.xfrm, drawValue);

            return (true);
        }

        /// <summary>
        /// Fills a shape record from its identity, style, text body and shape properties. The style
        /// is read first and the shape properties afterwards, so an explicit fill or noFill in spPr
        /// overrides the fill derived from the style reference.
        /// </summary>
        private bool GetDrawData_Shape(XlsxDrawValue drawValue, DrawParam drawParam)
        {
            if(drawParam.sp == null)
            {
                return (false);
            }
            if(drawParam.sp.nvSpPr == null)
            {
                return (false);
            }
            if(drawParam.sp.nvSpPr.cNvPr == null)
            {
                return (false);
            }
            if(XlsxBaseAttr.IsValid(drawParam.sp.nvSpPr.cNvPr.id))
            {
                int.TryParse(drawParam.sp.nvSpPr.cNvPr.id.value, out drawValue.id);
            }
            if(drawValue.id <= 0)
            {
                return (false);
            }
            if(XlsxBaseAttr.IsValid(drawParam.sp.nvSpPr.cNvPr.name))
            {
                drawValue.name = drawParam.sp.nvSpPr.cNvPr.name.value;
            }
            if(XlsxBaseAttr.IsValid(drawParam.sp.nvSpPr.cNvPr.descr))
            {
                drawValue.descr = drawParam.sp.nvSpPr.cNvPr.descr.value;
            }
            
            // [style]
            GetDrawData_style(drawParam.sp.style, drawValue.style);
            // A style reference with index 0 means no fill or no line until spPr says otherwise.
            drawValue.isNoFill = (drawValue.style.fillRef.idx == 0);
            drawValue.ln.isNoFill = (drawValue.style.lnRef.idx == 0);

            // [txBody]
            GetDrawData_txBody(drawParam.sp.txBody, drawValue.txBody);

            // [cNvSpPr_txBox]
            if(drawParam.sp.nvSpPr.cNvSpPr != null)
            {
                // txBox is read as an integer. "1" marks a text box, while a non-numeric value
                // such as "true" fails TryParse and leaves 0.
                int txBox = 0;
                if(XlsxBaseAttr.IsValid(drawParam.sp.nvSpPr.cNvSpPr.txBox))
                {
                    int.TryParse(drawParam.sp.nvSpPr.cNvSpPr.txBox.value, out txBox);
                }
                drawValue.isTextBox = (txBox != 0);
            }
            // Any shape that has a text body becomes a text box, whatever the txBox attribute
            // says.
            if(drawParam.sp.txBody != null)
            {
                drawValue.isTextBox = true;
            }

            // [spPr]
            GetDrawData_spPr(drawParam.sp.spPr, drawValue);
            // Since isTextBox is always true when a text body exists, this keeps the raw text body
            // for every shape that has one.
            if((drawParam.sp.txBody != null) && drawValue.isTextBox)
            {
                drawValue.txBody_DontTouch = drawParam.sp.txBody;
            }

            // The text link is stored only for text boxes and only when it is non-empty.
            if(drawValue.isTextBox && XlsxBaseAttr.IsValid(drawParam.sp.textlink))
            {
                if(string.IsNullOrEmpty(drawParam.sp.textlink.value) == false)
                {
                    drawValue.textLink = drawParam.sp.textlink.value;
                }
            }

            return (true);
        }

        /// <summary>
        /// Same steps as a shape, minus text. Style first, then spPr, so explicit fills in spPr
        /// take precedence.
        /// </summary>
        private bool GetDrawData_Connection(XlsxDrawValue drawValue, DrawParam drawParam)
        {
            if(drawParam.cxnSp == null)
            {
                return (false);
            }
            if(drawParam.cxnSp.nvCxnSpPr == null)
            {
                return (false);
            }
            if(drawParam.cxnSp.nvCxnSpPr.cNvPr == null)
            {
                return (false);
            }
            if(XlsxBaseAttr.IsValid(drawParam.cxnSp.nvCxnSpPr.cNvPr.id))
            {
                int.TryParse(drawParam.cxnSp.nvCxnSpPr.cNvPr.id.value, out drawValue.id);
            }
            if(drawValue.id <= 0)
            {
                return (false);
            }
            if(XlsxBaseAttr.IsValid(drawParam.cxnSp.nvCxnSpPr.cNvPr.name))
            {
                drawValue.name = drawParam.cxnSp.nvCxnSpPr.cNvPr.name.value;
            }
            if(XlsxBaseAttr.IsValid(drawParam.cxnSp.nvCxnSpPr.cNvPr.descr))
            {
                drawValue.descr = drawParam.cxnSp.nvCxnSpPr.cNvPr.descr.value;
            }

            // [style]
            GetDrawData_style(drawParam.cxnSp.style, drawValue.style);
            drawValue.isNoFill = (drawValue.style.fillRef.idx == 0);
            drawValue.ln.isNoFill = (drawValue.style.lnRef.idx == 0);

            // [spPr]
            GetDrawData_spPr(drawParam.cxnSp.spPr, drawValue);
            return (true);
        }

        /// <summary>
        /// Reads only the frame's identity. Pairing with a chart happens in LoadDrawTableSingleSub.
        /// </summary>
        private bool GetDrawData_GraphicFrame(XlsxDrawValue drawValue, DrawParam drawParam)
        {
            if(drawParam.graphicFrame == null)
            {
                return (false);
            }
            if(drawParam.graphicFrame.nvGraphicFramePr == null)
            {
                return (false);
            }
            if(drawParam.graphicFrame.nvGraphicFramePr.cNvPr == null)
            {
                return (false);
            }
            if(XlsxBaseAttr.IsValid(drawParam.graphicFrame.nvGraphicFramePr.cNvPr.id))
            {
                int.TryParse(drawParam.graphicFrame.nvGraphicFramePr.cNvPr.id.value, out drawValue.id);
            }
            if(drawValue.id <= 0)
            {
                return (false);
            }
            if(XlsxBaseAttr.IsValid(drawParam.graphicFrame.nvGraphicFramePr.cNvPr.name))
            {
                drawValue.name = drawParam.graphicFrame.nvGraphicFramePr.cNvPr.name.value;
            }
            if(XlsxBaseAttr.IsValid(drawParam.graphicFrame.nvGraphicFramePr.cNvPr.descr))
            {
                drawValue.descr = drawParam.graphicFrame.nvGraphicFramePr.cNvPr.descr.value;
            }
            return (true);
        }

        /// <summary>
        /// Reads the group's identity and, when grpSpPr exists, its transform. Members are read by
        /// the caller's recursion.
        /// </summary>
        private bool GetDrawData_Group(XlsxDrawValue drawValue, DrawParam drawParam)
        {
            if(drawParam.grpSp == null)
            {
                return (false);
            }
            if(drawParam.grpSp.nvGrpSpPr == null)
            {
                return (false);
            }
            if(drawParam.grpSp.nvGrpSpPr.cNvPr == null)
            {
                return (false);
            }
            if(XlsxBaseAttr.IsValid(drawParam.grpSp.nvGrpSpPr.cNvPr.id))
            {
                int.TryParse(drawParam.grpSp.nvGrpSpPr.cNvPr.id.value, out drawValue.id);
            }
            if(drawValue.id <= 0)
            {
                return (false);
            }
            if(XlsxBaseAttr.IsValid(drawParam.grpSp.nvGrpSpPr.cNvPr.name))
            {
                drawValue.name = drawParam.grpSp.nvGrpSpPr.cNvPr.name.value;
            }
            if(XlsxBaseAttr.IsValid(drawParam.grpSp.nvGrpSpPr.cNvPr.descr))
            {
                drawValue.descr = drawParam.grpSp.nvGrpSpPr.cNvPr.descr.value;
            }
            if(drawParam.grpSp.grpSpPr != null)
            {
                GetDrawData_xfrm(drawParam.grpSp.grpSpPr.xfrm, drawValue);
            }

            return (true);
        }

        /// <summary>
        /// Returns false on a missing spPr, which leaves the fill and line flags as set from the
        /// style. Otherwise it reads every property group, then settles isNoFill: an explicit
        /// noFill sets it, and a solid, gradient or picture fill clears it.
        /// </summary>
        private bool GetDrawData_spPr(CT_spPr spPr, XlsxDrawValue drawValue)
        {
            if(spPr == null)
            {
                return (false);
            }
            GetDrawData_xfrm(spPr.xfrm, drawValue);
            GetDrawData_prstGeom(spPr.prstGeom, drawValue);
            GetDrawData_solidFill(spPr.solidFill, drawValue.solidFill);
            GetDrawData_gradFill(spPr.gradFill, drawValue.gradFill);
            GetDrawData_blipFill(spPr.blipFill, drawValue.blipFill);
            GetDrawData_ln(spPr.ln, drawValue.ln);
            GetDrawData_scene3d(spPr.scene3d, drawValue.scene3d);
            GetDrawData_sp3d(spPr.sp3d, drawValue.sp3d);
            if(spPr != null)
            {
                if(spPr.noFill != null)
                {
                    drawValue.isNoFill = true;
                }
                else
                {
                    if((spPr.solidFill != null) ||
                       (spPr.gradFill != null) ||
                       (spPr.blipFill != null))
                    {
                        drawValue.isNoFill = false;
                    }
                }
            }
            
            return (true);
        }

        /// <summary>
        /// Only attributes that are present are written. A present but non-numeric rot, offset or
        /// extent becomes 0 through TryParse, and a missing xfrm leaves all of them unchanged.
        /// </summary>
        private bool GetDrawData_xfrm(CT_xfrm xfrm, XlsxDrawValue drawValue)
        {
            if(xfrm == null)
            {
                return (false);
            }
            if(XlsxBaseAttr.IsValid(xfrm.rot))
            {
                int.TryParse(xfrm.rot.value, out drawValue.xfrm_rot);
            }
            // Flip flags accept both the word "true" and a non-zero number.
            int flipValue;
            if(XlsxBaseAttr.IsValid(xfrm.flipH))
            {
                // For example "1" gives true, while "0" or "false" give false.
                drawValue.isFlipH = (xfrm.flipH.value == "true") || (int.TryParse(xfrm.flipH.value, out flipValue) && (flipValue != 0));
            }
            if(XlsxBaseAttr.IsValid(xfrm.flipV))
            {
                drawValue.isFlipV = (xfrm.flipV.value == "true") || (int.TryParse(xfrm.flipV.value, out flipValue) && (flipValue != 0));
            }
            if(xfrm.off != null)
            {
                if(XlsxBaseAttr.IsValid(xfrm.off.x))
                {
                    int.TryParse(xfrm.off.x.value, out drawValue.off_x);
                }
                if(XlsxBaseAttr.IsValid(xfrm.off.y))
                {
                    int.TryParse(xfrm.off.y.value, out drawValue.off_y);
                }
            }
            if(xfrm.ext != null)
            {
                if(XlsxBaseAttr.IsValid(xfrm.ext.cx))
                {
                    int.TryParse(xfrm.ext.cx.value, out drawValue.ext_cx);
                }
                if(XlsxBaseAttr.IsValid(xfrm.ext.cy))
                {
                    int.TryParse(xfrm.ext.cy.value, out drawValue.ext_cy);
                }
            }
           
            return (true);
        }

        /// <summary>
        /// The preset name is stored in the fileName field, and ShapeType is always recomputed from
        /// that field. Each adjust guide is appended to avLst in document order.
        /// </summary>
        private bool GetDrawData_prstGeom(CT_prstGeom prstGeom, XlsxDrawValue drawValue)
        {
            if(prstGeom == null)
            {
                return (false);
            }
            if(XlsxBaseAttr.IsValid(prstGeom.prst))
            {
                drawValue.fileName = prstGeom.prst.value;
            }
            // 指定無しの場合、ファイル名を見て決める.
            drawValue.ShapeType = ST_ShapeType.GetIndex(drawValue.fileName);

            if(prstGeom.avLst != null)
            {
                for(int count = prstGeom.avLst.GetMainChildCount(), i = 0;
                    (i < count); i++)
                {
                    CT_gd child = (CT_gd)prstGeom.avLst.mainNodeList[i];
                    GetDrawData_prstGeom_gd(child, drawValue.avLst);
                }
            }

            return (true);
        }

        /// <summary>
        /// Reads tile settings, then looks up the blip's embed id among the drawing relationships
        /// using a case-insensitive comparison; the first match supplies the target name and image
        /// bytes. It returns false without an embed id or a match, though tile values read before
        /// that stay set.
        /// </summary>
        private bool GetDrawData_blipFill(CT_blipFill blipFill, XlsxDrawBlipFill drawBlipFill)
        {
            if(blipFill == null)
            {
                return (false);
            }
            if(blipFill.tile != null)
            {
                if(XlsxBaseAttr.IsValid(blipFill.tile.tx))
                {
                    int.TryParse(blipFill.tile.tx.value, out drawBlipFill.tx);
                }
                if(XlsxBaseAttr.IsValid(blipFill.tile.ty))
                {
                    int.TryParse(blipFill.tile.ty.value, out drawBlipFill.ty);
                }
                if(XlsxBaseAttr.IsValid(blipFill.tile.sx))
                {
                    int.TryParse(blipFill.tile.sx.value, out drawBlipFill.sx);
                }
                if(XlsxBaseAttr.IsValid(blipFill.tile.sy))
                {
                    int.TryParse(blipFill.tile.sy.value, out drawBlipFill.sy);
                }
                if(XlsxBaseAttr.IsValid(blipFill.tile.flip))
                {
                    drawBlipFill.flip = blipFill.tile.flip.value;
                }
                if(XlsxBaseAttr.IsValid(blipFill.tile.algn))
                {
                    drawBlipFill.algn = blipFill.tile.algn.value;
                }
            }
            if(blipFill.blip == null)
            {
                return (false);
            }
            if(XlsxBaseAttr.IsValid(blipFill.blip.r_embed))
            {
                drawBlipFill.r_embed = blipFill.blip.r_embed.value;
            }
            if(string.IsNullOrEmpty(drawBlipFill.r_embed))
            {
                return (false);
            }
            for(int count = drawingRelationships.GetMainChildCount(), i = 0;
                (i < count); i++)
            {
                CT_Relationship child = (CT_Relationship)drawingRelationships.mainNodeList[i];
                if(child != null)
                {
                    if(XlsxBaseAttr.IsValid(child.Id))
                    {
                        if(string.Compare(child.Id.value, drawBlipFill.r_embed, true) == 0)
                        {
                            if(XlsxBaseAttr.IsValid(child.Target))
                            {
                                drawBlipFill.fileName = child.Target.value;
                            }
                            drawBlipFill.entry = child.xmlsEntry.fileData;
                            drawBlipFill.size = child.xmlsEntry.fileDataSize;
                            return (true);
                        }
                    }
                }
            }
            return (false);
        }

        /// <summary>
        /// Reads the rotation flag, flip, path and its fill rectangle, the gradient stops, the tile
        /// rectangle and the linear settings. lin_Valid becomes true whenever a lin element exists,
        /// even one without attributes. Stops are appended to gsLst.
        /// </summary>
        private bool GetDrawData_gradFill(CT_gradFill gradFill, XlsxDrawGradFill drawGradFill)
        {
            if(gradFill == null)
            {
                return (false);
            }
            if(XlsxBaseAttr.IsValid(gradFill.rotWithShape))
            {
                int.TryParse(gradFill.rotWithShape.value, out drawGradFill.rotWithShape);
            }
            if(XlsxBaseAttr.IsValid(gradFill.flip))
            {
                drawGradFill.flip = gradFill.flip.value;
            }
            if(gradFill.path != null)
            {
                if(XlsxBaseAttr.IsValid(gradFill.path.path))
                {
                    drawGradFill.path = gradFill.path.path.value;
                }
                GetDrawData_gradFill_gs(gradFill.path.fillToRect, ref drawGradFill.path_fillToRect);
            }
            if(gradFill.gsLst != null)
            {
                for(int count = gradFill.gsLst.GetMainChildCount(), i = 0;
                    (i < count); i++)
                {
                    CT_gs child = (CT_gs)gradFill.gsLst.mainNodeList[i];
                    GetDrawData_gradFill_gs(child, drawGradFill);
                }
            }
            GetDrawData_gradFill_gs(gradFill.tileRect, ref drawGradFill.tileRect);
            if(gradFill.lin != null)
            {
                drawGradFill.lin_Valid = true;
                if(XlsxBaseAttr.IsValid(gradFill.lin.ang))
                {
                    int.TryParse(gradFill.lin.ang.value, out drawGradFill.lin_ang);
                }
                if(XlsxBaseAttr.IsValid(gradFill.lin.scaled))
                {
                    int.TryParse(gradFill.lin.scaled.value, out drawGradFill.lin_scaled);
                }
            }
            return (true);
        }

        /// <summary>
        /// Reads a scheme color with its alpha and luminance and shade modifiers, an RGB color with
        /// alpha, or a system color. When several are present the later ones overwrite srgbClr_val,
        /// so a system color wins over an RGB value.
        /// </summary>
        private bool GetDrawData_solidFill(CT_solidFill solidFill, XlsxDrawSolidFill drawSolidFill)
        {
            if(solidFill == null)
            {
                return (false);
            }
            if(solidFill.schemeClr != null)
            {
                drawSolidFill.schemeClr_val = ST_SchemeColorVal.GetIndex(solidFill.schemeClr.val.value);

                if((solidFill.schemeClr.alpha != null) &&
                    XlsxBaseAttr.IsValid(solidFill.schemeClr.alpha.val))
                {
                    int.TryParse(solidFill.schemeClr.alpha.val.value, out drawSolidFill.schemeClr_alpha_val);
                }
                if((solidFill.schemeClr.lumMod != null) &&
                    XlsxBaseAttr.IsValid(solidFill.schemeClr.lumMod.val))
                {
                    int.TryParse(solidFill.schemeClr.lumMod.val.value, out drawSolidFill.schemeClr_lumMod_val);
                }
                if((solidFill.schemeClr.lumOff != null) &&
                    XlsxBaseAttr.IsValid(solidFill.schemeClr.lumOff.val))
                {
                    int.TryParse(solidFill.schemeClr.lumOff.val.value, out drawSolidFill.schemeClr_lumOff_val);
                }
                if((solidFill.schemeClr.shade != null) &&
                    XlsxBaseAttr.IsValid(solidFill.schemeClr.shade.val))
                {
                    int.TryParse(solidFill.schemeClr.shade.val.value, out drawSolidFill.schemeClr_shade_val);
                }
            }
            
            if((solidFill.srgbClr != null) &&
               XlsxBaseAttr.IsValid(solidFill.srgbClr.val))
            {
                drawSolidFill.srgbClr_val = solidFill.srgbClr.val.value;
            }

            if((solidFill.srgbClr != null) &&
                (solidFill.srgbClr.alpha != null) &&
                XlsxBaseAttr.IsValid(solidFill.srgbClr.alpha.val))
            {
                int.TryParse(solidFill.srgbClr.alpha.val.value, out drawSolidFill.srgbClr_alpha_val);
            }

            if(solidFill.sysClr != null)
            {
                if(solidFill.sysClr.val.value == "window")
                {
                    // The system color is taken from the running machine's settings and formatted
                    // as eight hex digits of ARGB, then the two alpha digits are dropped. For
                    // example, 0xFFFFFFFF becomes "FFFFFFFF" and then "FFFFFF".
                    drawSolidFill.srgbClr_val = System.Drawing.SystemColors.Window.ToArgb().ToString("X8").Substring(2);
                }
                else
                {
                    // Any system color other than "window" maps to the window text color.
                    drawSolidFill.srgbClr_val = System.Drawing.SystemColors.WindowText.ToArgb().ToString("X8").Substring(2);
                }
            }
            return (true);
        }

        /// <summary>
        /// Stores the four edges as given: t goes to Y, r to Width, b to Height and l to X. Width
        /// and Height therefore hold the right and bottom values, not sizes. For example, l=1 t=2
        /// r=3 b=4 gives X=1, Y=2, Width=3 and Height=4. int.Parse throws on a non-integer value.
        /// </summary>
        private bool GetDrawData_gradFill_gs(CT_tileRect fillToRect, ref System.Drawing.Rectangle rect)
        {
            if(fillToRect == null)
            {
                return (false);
            }
            if(XlsxBaseAttr.IsValid(fillToRect.t))
            {
                rect.Y = int.Parse(fillToRect.t.value);
            }
            if(XlsxBaseAttr.IsValid(fillToRect.r))
            {
                rect.Width = int.Parse(fillToRect.r.value);
            }
            if(XlsxBaseAttr.IsValid(fillToRect.b))
            {
                rect.Height = int.Parse(fillToRect.b.value);
            }
            if(XlsxBaseAttr.IsValid(fillToRect.l))
            {
                rect.X = int.Parse(fillToRect.l.value);
            }
            return (true);
        }

        /// <summary>
        /// Appends one stop per call, even when it has neither a position nor an RGB color. Only an
        /// RGB color is read; other color forms leave srgbClr_val unset.
        /// </summary>
        private bool GetDrawData_gradFill_gs(CT_gs gs, XlsxDrawGradFill drawGradFill)
        {
            if(gs == null)
            {
                return (false);
            }
            XlsxDrawGradFillGs drawGradFillGs = new XlsxDrawGradFillGs();
            if(XlsxBaseAttr.IsValid(gs.pos))
            {
                int.TryParse(gs.pos.value, out drawGradFillGs.pos);
            }
            if(gs.srgbClr != null)
            {
                if(XlsxBaseAttr.IsValid(gs.srgbClr.val))
                {
                    drawGradFillGs.srgbClr_val = gs.srgbClr.val.value;
                }
            }
            drawGradFill.gsLst.Add(drawGradFillGs);
            return (true);
        }

        /// <summary>
        /// Copies the guide's name and formula as text without evaluating them, appending one entry
        /// per call.
        /// </summary>
        private bool GetDrawData_prstGeom_gd(CT_gd gd, XlsxDrawAvLst avLst)
        {
            if(gd == null)
            {
                return (false);
            }
            XlsxDrawAvLst_gd avLst_gd = new XlsxDrawAvLst_gd();
            if(XlsxBaseAttr.IsValid(gd.name))
            {
                avLst_gd.name = gd.name.value;
            }
            if(XlsxBaseAttr.IsValid(gd.fmla))
            {
                avLst_gd.fmla = gd.fmla.value;
            }
            avLst.gd.Add(avLst_gd);

            return (true);
        }

        /// <summary>
        /// Reads the camera preset and rotation, and the light rig type, direction and rotation.
        /// Missing parts leave their fields unchanged.
        /// </summary>
        private bool GetDrawData_scene3d(CT_scene3d scene3d, XlsxDrawScene3d drawScene3d)
        {
            if(scene3d == null)
            {
                return (false);
            }
            if(scene3d.camera != null)
            {
                if(XlsxBaseAttr.IsValid(scene3d.camera.prst))
                {
                    drawScene3d.camera_prst = scene3d.camera.prst.value;
                }
                GetDrawData_scene3d_rot(scene3d.camera.rot, drawScene3d.camera_rot);
            }
            if(scene3d.lightRig != null)
            {
                if(XlsxBaseAttr.IsValid(scene3d.lightRig.rig))
                {
                    drawScene3d.lightRig_rig = scene3d.lightRig.rig.value;
                }
                if(XlsxBaseAttr.IsValid(scene3d.lightRig.dir))
                {
                    drawScene3d.lightRig_dir = scene3d.lightRig.dir.value;
                }
                GetDrawData_scene3d_rot(scene3d.lightRig.rot, drawScene3d.lightRig_rot);
            }

            return (true);
        }

        /// <summary>
        /// Copies latitude, longitude and revolution; a non-numeric value becomes 0 through
        /// TryParse.
        /// </summary>
        private bool GetDrawData_scene3d_rot(CT_rot rot, XlsxDrawScene3d_rot drawScene3d_rot)
        {
            if(rot == null)
            {
                return (false);
            }
            if(XlsxBaseAttr.IsValid(rot.lat))
            {
                int.TryParse(rot.lat.value, out drawScene3d_rot.lat);
            }
            if(XlsxBaseAttr.IsValid(rot.lon))
            {
                int.TryParse(rot.lon.value, out drawScene3d_rot.lon);
            }
            if(XlsxBaseAttr.IsValid(rot.rev))
            {
                int.TryParse(rot.rev.value, out drawScene3d_rot.rev);
            }
            return (true);
        }

        /// <summary>
        /// contourW uses int.Parse and throws on a non-integer value, whereas every other field
        /// here turns a bad value into 0.
        /// </summary>
        private bool GetDrawData_sp3d(CT_sp3d sp3d, XlsxDrawSp3d drawSp3d)
        {
            if(sp3d == null)
            {
                return (false);
            }
            if(XlsxBaseAttr.IsValid(sp3d.extrusionH))
            {
                int.TryParse(sp3d.extrusionH.value, out drawSp3d.extrusionH);
            }
            if(XlsxBaseAttr.IsValid(sp3d.contourW))
            {
                drawSp3d.contourW = int.Parse(sp3d.contourW.value);
            }
            if(sp3d.bevelB != null)
            {
                if(XlsxBaseAttr.IsValid(sp3d.bevelB.w))
                {
                    int.TryParse(sp3d.bevelB.w.value, out drawSp3d.bevelB_w);
                }
                if(XlsxBaseAttr.IsValid(sp3d.bevelB.h))
                {
                    int.TryParse(sp3d.bevelB.h.value, out drawSp3d.bevelB_h);
                }
            }
            if(sp3d.bevelT != null)
            {
                if(XlsxBaseAttr.IsValid(sp3d.bevelT.w))
                {
                    int.TryParse(sp3d.bevelT.w.value, out drawSp3d.bevelT_w);
                }
                if(XlsxBaseAttr.IsValid(sp3d.bevelT.h))
                {
                    int.TryParse(sp3d.bevelT.h.value, out drawSp3d.bevelT_h);
                }
            }

            return (true);
        }

        /// <summary>
        /// Takes CT_lnRef for all four style references, so the fill, effect and font references
        /// must be of that type for the calls in GetDrawData_style to compile. It reads the index,
        /// the scRGB components as integers and the scheme color index.
        /// </summary>
        private bool GetDrawData_style_ref(CT_lnRef inRef, XlsxDrawStyle_Ref style_Ref)
        {
            if(inRef == null)
            {
                return (false);
            }
            if(XlsxBaseAttr.IsValid(inRef.idx))
            {
                int.TryParse(inRef.idx.value, out style_Ref.idx);
            }
            if(inRef.scrgbClr != null)
            {
                if(XlsxBaseAttr.IsValid(inRef.scrgbClr.r))
                {
                    int.TryParse(inRef.scrgbClr.r.value, out style_Ref.r);
                }
                if(XlsxBaseAttr.IsValid(inRef.scrgbClr.g))
                {
                    int.TryParse(inRef.scrgbClr.g.value, out style_Ref.g);
                }
                if(XlsxBaseAttr.IsValid(inRef.scrgbClr.b))
                {
                    int.TryParse(inRef.scrgbClr.b.value, out style_Ref.b);
                }
            }
            if(inRef.schemeClr != null)
            {
                if(XlsxBaseAttr.IsValid(inRef.schemeClr.val))
                {
                    style_Ref.schemeClr_val = ST_SchemeColorVal.GetIndex(inRef.schemeClr.val.value);
                }
            }
            return (true);
        }

        /// <summary>
        /// Reads all four references into their matching slots. A missing style leaves every slot
        /// unchanged.
        /// </summary>
        private bool GetDrawData_style(CT_style style, XlsxDrawStyle drawStyle)
        {
            if(style == null)
            {
                return (false);
            }
            GetDrawData_style_ref(style.lnRef, drawStyle.lnRef);
            GetDrawData_style_ref(style.fillRef, drawStyle.fillRef);
            GetDrawData_style_ref(style.effectRef, drawStyle.effectRef);
            GetDrawData_style_ref(style.fontRef, drawStyle.fontRef);
            return (true);
        }

        /// <summary>
        /// The run is appended before it is read, so even a run with no properties or text takes a
        /// slot. This is what lets the caller set the line-break text on the last run.
        /// </summary>
        private bool GetDrawData_txBody_r(CT_r r, XlsxDrawTxBody_p txBody_p)
        {
            if(r == null)
            {
                return (false);
            }
            XlsxDrawTxBody_r txBody_r = new XlsxDrawTxBody_r();
            txBody_p.rs.Add(txBody_r);
            // A field run is recognised by its exact runtime type, and only the field type
            // "TxLink" sets isTextLink.
            if(r.GetType() == typeof(CT_fld))
            {
                if(XlsxBaseAttr.IsValid(((CT_fld)r).type))
                {
                    if(((CT_fld)r).type.value == "TxLink")
                    {
                        txBody_r.isTextLink = true;
                    }
                }
            }
            if(r.rPr != null)
            {
                // [sz]
                if(XlsxBaseAttr.IsValid(r.rPr.sz))
                {
                    int.TryParse(r.rPr.sz.value, out txBody_r.sz);
                }
                // [u]
                if(XlsxBaseAttr.IsValid(r.rPr.u))
                {
                    txBody_r.u = r.rPr.u.value;
                }
                // [i]
                if(XlsxBaseAttr.IsValid(r.rPr.i))
                {
                    int.TryParse(r.rPr.i.value, out txBody_r.i);
                }
                // [b]
                if(XlsxBaseAttr.IsValid(r.rPr.b))
                {
                    int.TryParse(r.rPr.b.value, out txBody_r.b);
                }
                // [baseline]
                if(XlsxBaseAttr.IsValid(r.rPr.baseline))
                {
                    int.TryParse(r.rPr.baseline.value, out txBody_r.baseline);
                }
                // [strike]
                if(XlsxBaseAttr.IsValid(r.rPr.strike))
                {
                    txBody_r.strike = r.rPr.strike.value;
                }
                // [Latin]
                if(r.rPr.latin != null)
                {
                    if(XlsxBaseAttr.IsValid(r.rPr.latin.typeface))
                    {
                        txBody_r.latin.typeface = r.rPr.latin.typeface.value;
                    }
                    // An absent pitchFamily or charset becomes -1, and a present non-integer value
                    // throws from int.Parse.
                    txBody_r.latin.pitchFamily = (XlsxBaseAttr.IsValid(r.rPr.latin.pitchFamily)) ? int.Parse(r.rPr.latin.pitchFamily.value) : -1;
                    txBody_r.latin.charset = (XlsxBaseAttr.IsValid(r.rPr.latin.charset)) ? int.Parse(r.rPr.latin.charset.value) : -1;
                }
                // [Ea]
                if(r.rPr.ea != null)
                {
                    if(XlsxBaseAttr.IsValid(r.rPr.ea.typeface))
                    {
                        txBody_r.ea.typeface = r.rPr.ea.typeface.value;
                    }
                    txBody_r.ea.pitchFamily = (XlsxBaseAttr.IsValid(r.rPr.ea.pitchFamily)) ? int.Parse(r.rPr.ea.pitchFamily.value) : -1;
                    txBody_r.ea.charset = (XlsxBaseAttr.IsValid(r.rPr.ea.charset)) ? int.Parse(r.rPr.ea.charset.value) : -1;
                }
                // [rPr_solidFill]
                GetDrawData_solidFill(r.rPr.solidFill, txBody_r.rPr_solidFill);
            }
            if(r.t != null)
            {
                txBody_r.t = r.t.nodeValue;
            }
            return (true);
        }

        /// <summary>
        /// Appends one paragraph, then reads runs, fields and line breaks in document order. Every
        /// other child is skipped, and a null node name is treated as a run.
        /// </summary>
        private bool GetDrawData_txBody_p(CT_p p, XlsxDrawTxBody txBody)
        {
            if(p == null)
            {
                return (false);
            }
            XlsxDrawTxBody_p p_txBody = new XlsxDrawTxBody_p();
            if(p.pPr != null)
            {
                if(XlsxBaseAttr.IsValid(p.pPr.algn))
                {
                    p_txBody.pPr_algn = p.pPr.algn.value;
                }
            }
            txBody.ps.Add(p_txBody);
            for(int count = p.mainNodeList.Count, i = 0; (i < count); i++)
            {
                XlsxBase child = p.mainNodeList[i];
                if((child.nodeName == null) ||
                   (string.Compare(child.nodeName, "a:r") == 0) ||
                   (string.Compare(child.nodeName, "a:fld") == 0) ||
                   (string.Compare(child.nodeName, "a:br") == 0))
                {
                    GetDrawData_txBody_r((CT_r)child, p_txBody);
                    if((child.nodeName != null) && (string.Compare(child.nodeName, "a:br") == 0))
                    {
                        // A line break becomes its own run with text "\n", which relies on the run
                        // just appended by GetDrawData_txBody_r.
                        p_txBody.rs[p_txBody.rs.Count - 1].t = "\n";
                    }
                }
            }
            return (true);
        }

        /// <summary>
        /// Without bodyPr the paragraphs are not read at all. Attributes that are absent leave
        /// their fields unchanged, and wrap is set to 1 only for "square".
        /// </summary>
        private bool GetDrawData_txBody(CT_txBody txBody, XlsxDrawTxBody drawTxBody)
        {
            if(txBody == null)
            {
                return (false);
            }
            if(txBody.bodyPr == null)
            {
                return (false);
            }
            if(XlsxBaseAttr.IsValid(txBody.bodyPr.anchor))
            {
                drawTxBody.anchor = ST_TextAnchoringType.GetIndex(txBody.bodyPr.anchor.value);
            }
            if(XlsxBaseAttr.IsValid(txBody.bodyPr.anchorCtr))
            {
                int.TryParse(txBody.bodyPr.anchorCtr.value, out drawTxBody.anchorCtr);
            }
            if(XlsxBaseAttr.IsValid(txBody.bodyPr.vert))
            {
                drawTxBody.vert = ST_TextVerticalType.GetIndex(txBody.bodyPr.vert.value);
            }
            if(XlsxBaseAttr.IsValid(txBody.bodyPr.wrap))
            {
                if(string.Compare(txBody.bodyPr.wrap.value, "square") == 0)
                {
                    drawTxBody.wrap = 1;
                }
            }
            if(XlsxBaseAttr.IsValid(txBody.bodyPr.rtlCol))
            {
                int.TryParse(txBody.bodyPr.rtlCol.value, out drawTxBody.rtlCol);
            }
            int setValue;
            if(XlsxBaseAttr.IsValid(txBody.bodyPr.lIns))
            {
                // A present but non-integer inset falls back to 90000 for left and right, and to
                // 46800 for top and bottom.
                drawTxBody.lIns = ((int.TryParse(txBody.bodyPr.lIns.value, out setValue)) ? setValue : 90000);
            }
            if(XlsxBaseAttr.IsValid(txBody.bodyPr.rIns))
            {
                drawTxBody.rIns = ((int.TryParse(txBody.bodyPr.rIns.value, out setValue)) ? setValue : 90000);
            }
            if(XlsxBaseAttr.IsValid(txBody.bodyPr.tIns))
            {
                drawTxBody.tIns = ((int.TryParse(txBody.bodyPr.tIns.value, out setValue)) ? setValue : 46800);
            }
            if(XlsxBaseAttr.IsValid(txBody.bodyPr.bIns))
            {
                drawTxBody.bIns = ((int.TryParse(txBody.bodyPr.bIns.value, out setValue)) ? setValue : 46800);
            }

            // Every text body child is cast to CT_p, so the parser must keep only paragraphs in
            // this list.
            for(int count = txBody.mainNodeList.Count, i = 0; (i < count); i++)
            {
                CT_p child = (CT_p)txBody.mainNodeList[i];
                GetDrawData_txBody_p(child, drawTxBody);
            }
            return (true);
        }

        /// <summary>
        /// Reads width, cap, compound type, solid color, dash preset and both line-end settings.
        /// The isNoFill rule at the end is the same as for spPr: noFill sets it, a solid or
        /// gradient line clears it, and otherwise the style-derived value stays.
        /// </summary>
        private bool GetDrawData_ln(CT_ln ln, XlsxDrawLn drawLn)
        {
            if(ln == null)
            {
                return (false);
            }
            if(XlsxBaseAttr.IsValid(ln.w))
            {
                int.TryParse(ln.w.value, out drawLn.w);
            }
            if(XlsxBaseAttr.IsValid(ln.cap))
            {
                drawLn.cap = ln.cap.value;
            }
            if(XlsxBaseAttr.IsValid(ln.cmpd))
            {
                drawLn.cmpd = ST_CompoundLine.GetIndex(ln.cmpd.value);
            }
            GetDrawData_solidFill(ln.solidFill, drawLn.solidFill);
            if(ln.prstDash != null)
            {
                if(XlsxBaseAttr.IsValid(ln.prstDash.val))
                {
                    drawLn.prstDash = ln.prstDash.val.value;
                }
            }
            if(ln.headEnd != null)
            {
                if(XlsxBaseAttr.IsValid(ln.headEnd.type))
                {
                    drawLn.headEnd_type = ln.headEnd.type.value;
                }
                if(XlsxBaseAttr.IsValid(ln.headEnd.len))
                {
                    drawLn.headEnd_len = ln.headEnd.len.value;
                }
                if(XlsxBaseAttr.IsValid(ln.headEnd.w))
                {
                    drawLn.headEnd_w = ln.headEnd.w.value;
                }
            }
            if(ln.tailEnd != null)
            {
                if(XlsxBaseAttr.IsValid(ln.tailEnd.type))
                {
                    drawLn.tailEnd_type = ln.tailEnd.type.value;
                }
                if(XlsxBaseAttr.IsValid(ln.tailEnd.len))
                {
                    drawLn.tailEnd_len = ln.tailEnd.len.value;
                }
                if(XlsxBaseAttr.IsValid(ln.tailEnd.w))
                {
                    drawLn.tailEnd_w = ln.tailEnd.w.value;
                }
            }

            if(ln.noFill != null)
            {
                drawLn.isNoFill = true;
            }
            else
            {
                if(ln.solidFill != null || ln.gradFill != null)
                {
                    drawLn.isNoFill = false;
                }
            }

            return (true);
        }

        /// <summary>
        /// Forwards the address shift to every chart and does nothing when there are none. The
        /// drawing anchors in wsDr are not moved by this method.
        /// </summary>
        internal void ChangeAddress(
            int sheetId,
            int baseX, int baseY,
            int deleteXCount, int deleteYCount,
            int moveXCount, int moveYCount,
            bool absoluteChange)
        {
            if(chartValueList.Count == 0)
            {
                return;
            }
            foreach(XlsxChartValue chart in chartValueList)
            {
                chart.ChangeAddress(sheetId, baseX, baseY, deleteXCount, deleteYCount, moveXCount, moveYCount, absoluteChange);
            }
        }

        /// <summary>
        /// Forwards the rename to every chart; the drawing tree itself holds no sheet names to
        /// change here.
        /// </summary>
        internal void ChangeSheetName(string newSheetName, string oldSheetName)
        {
            if(chartValueList.Count == 0)
            {
                return;
            }
            foreach(XlsxChartValue chart in chartValueList)
            {
                chart.ChangeSheetName(newSheetName, oldSheetName);
            }
        }

        //
        // Image合併対応.
        //
        internal bool CheckImageName(string name)
        {
            // Returns true when a picture directly under an anchor has exactly this name, using a
            // case-sensitive comparison. Pictures inside groups are not examined. GetMainNode with
            // the "xdr:" prefix is called with the running position, which the loop advances past
            // each node it returns until GetMainNode returns null.
            if(wsDr == null)
            {
                return (false);
            }

            int mainPos = 0;
            for(;;)
            {
                // xdr:twoCellAnchor
                CT_twoCellAnchor child = (CT_twoCellAnchor)wsDr.GetMainNode("xdr:", ref mainPos);
                if(child == null)
                {
                    break;
                }
                for(int count1 = child.GetMainChildCount(), j = 0; (j < count1); j++)
                {
                    DrawParam drawParam = new DrawParam((XlsxBaseDrw)child.mainNodeList[j]);
                    if(drawParam.pic != null)
                    {
                        // nvPicPr.cNvPr.name,name.
                        if(drawParam.pic.nvPicPr != null)
                        {
                            if(drawParam.pic.nvPicPr.cNvPr != null)
                            {
                                if(XlsxBaseAttr.IsValid(drawParam.pic.nvPicPr.cNvPr.name))
                                {
                                    if(string.Compare(name, drawParam.pic.nvPicPr.cNvPr.name.value) == 0)
                                    {
                                        return (true);
                                    }
                                }
                            }
                        }
                    }
                }
                // Moves past the anchor just examined so the next call returns the following one.
                mainPos++;
            }
            return (false);
        }

        /// <summary>
        /// Returns null when no tree is loaded and an empty array when there are no pictures. Names
        /// come in document order, with duplicates kept, and pictures inside groups are not
        /// included.
        /// </summary>
        internal string[] ImageNames()
        {
            if(wsDr == null)
            {
                return (null);
            }

            List<string> nameList = new List<string>();
            int mainPos = 0;
            for(;;)
            {
                // xdr:twoCellAnchor
                CT_twoCellAnchor child = (CT_twoCellAnchor)wsDr.GetMainNode("xdr:", ref mainPos);
                if(child == null)
                {
                    break;
                }
                for(int count1 = child.GetMainChildCount(), j = 0; (j < count1); j++)
                {
                    DrawParam drawParam = new DrawParam((XlsxBaseDrw)child.mainNodeList[j]);
                    if(drawParam.pic != null)
                    {
                        // nvPicPr.cNvPr.name,name.
                        if(drawParam.pic.nvPicPr != null)
                        {
                            if(drawParam.pic.nvPicPr.cNvPr != null)
                            {
                                if(XlsxBaseAttr.IsValid(drawParam.pic.nvPicPr.cNvPr.name))
                                {
                                    nameList.Add(drawParam.pic.nvPicPr.cNvPr.name.value);
                                }
                            }
                        }
                    }
                }
                mainPos++;
            }
            return (nameList.ToArray());
        }

        /// <summary>
        /// Removes the whole anchor that holds the first picture with exactly this name, along with
        /// anything else in that anchor. drawValueList is not rebuilt here, so LoadDrawTableAll
        /// must run again for the table to reflect the removal.
        /// </summary>
        internal bool DeleteImage(string name)
        {
            bool setFlag = false;

            if(wsDr == null)
            {
                return (setFlag);
            }

            int mainPos = 0;
            for(;;)
            {
                // xdr:twoCellAnchor
                CT_twoCellAnchor child = (CT_twoCellAnchor)wsDr.GetMainNode("xdr:", ref mainPos);
                if(child == null)
                {
                    break;
                }
                for(int count1 = child.GetMainChildCount(), j = 0; (j < count1); j++)
                {
                    DrawParam drawParam = new DrawParam((XlsxBaseDrw)child.mainNodeList[j]);
                    if(drawParam.pic != null)
                    {
                        // nvPicPr.cNvPr.name,name.
                        if(drawParam.pic.nvPicPr != null)
                        {
                            if(drawParam.pic.nvPicPr.cNvPr != null)
                            {
                                if(XlsxBaseAttr.IsValid(drawParam.pic.nvPicPr.cNvPr.name))
                                {
                                    if(name == drawParam.pic.nvPicPr.cNvPr.name.value)
                                    {
                                        // mainPos is the position that GetMainNode returned this
                                        // anchor from, so the same index removes that anchor from
                                        // wsDr.
                                        wsDr.RemoveChild(mainPos, 1);
                                        return (true);
                                    }
                                }
                            }
                        }
                    }
                }
                mainPos++;
            }
            return (setFlag);
        }
    }
}
