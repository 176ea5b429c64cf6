/*
 * Reads and edits a part's list of relationships. CT_Relationships parses the list from an
 * XmlReader: each Relationship element becomes a CT_Relationship in mainNodeList, and other
 * children go to the default node list. CT_Relationship reads Id, Type, Target and TargetMode into
 * typed fields. Add, Import and Remove change the list and call SetModify, SelectId finds an entry
 * by Id, and SetElementData writes the part through the base class's default writer.
 */
using System.Xml;

namespace JalvoRia.Xlsx {
	/// <summary>
	/// パートのリレーションの一覧 (Relationships)。mainNodeList に CT_Relationship が入る。
	/// </summary>
	internal class CT_Relationships : XlsxBase {

		public CT_Relationships() {
		}

		public CT_Relationships(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		// XML読み込みリーダーによるプロパティのセット
		internal override bool GetElementData(XmlReader reader) {
			SetOriginalNodeName(reader);
			if (reader.HasAttributes) {
				int attrCount = reader.AttributeCount;
				for (int i = 0; i < attrCount; i++) {
					reader.MoveToAttribute(i);
					LearnAttribute(reader.Name, reader.Value);
				}
				// MoveToElement brings the reader back from the last attribute to the element, so
				// the IsEmptyElement check below tests the element itself.
				reader.MoveToElement();
			}
			// A self-closing element has no end tag, so returning here keeps the loop below from
			// reading on into the nodes that follow it.
			if (reader.IsEmptyElement) {
				return true;
			}
			// The loop stops at the first EndElement it meets. That is this element's own end tag
			// only if each child reader leaves the reader on its child's end.
			while (reader.Read()) {
				if (reader.NodeType == XmlNodeType.EndElement) {
					break;
				}
				if (reader.NodeType == XmlNodeType.Element) {
					switch (reader.Name) {
					case "Relationship":
						GET_ELEMNTDATA_MACRO_CHILD_ARRAY<CT_Relationship>(reader);
						break;
					default:
						AppendDefaultNodeList(reader);
						break;
					}
				}
			}
			return true;
		}

		// 新しい Id でリレーションを追加する
		internal CT_Relationship Add(string type, string target) {
			return Add(type, target, null);
		}

		internal CT_Relationship Add(string type, string target, string targetMode) {
			// The new Id is one more than the largest numeric suffix among existing "rId" Ids. For
			// rId1, rId3 and rIdX, TryParse skips X and the new Id is rId4; an empty list gives
			// rId1.
			int max = 0;
			foreach (CT_Relationship item in mainNodeList) {
				int no;
				if (XlsxBaseAttr.IsValid(item.Id) && item.Id.value.StartsWith("rId") && int.TryParse(item.Id.value.Substring(3), out no) && no > max) {
					max = no;
				}
			}
			CT_Relationship relationship = new CT_Relationship();
			relationship.SetParent(this, "Relationship");
			relationship.Id = new XlsxBaseAttr("Id", "rId" + (max + 1).ToString());
			relationship.Type = new XlsxBaseAttr("Type", type);
			relationship.Target = new XlsxBaseAttr("Target", target);
			// Each attribute goes into attributeList as well as its typed field, in the order Id,
			// Type, Target, then TargetMode.
			relationship.attributeList.Add(relationship.Id);
			relationship.attributeList.Add(relationship.Type);
			relationship.attributeList.Add(relationship.Target);
			// TargetMode is added only when one is given; the two-argument Add always passes null.
			if (targetMode != null) {
				relationship.TargetMode = new XlsxBaseAttr("TargetMode", targetMode);
				relationship.attributeList.Add(relationship.TargetMode);
			}
			mainNodeList.Add(relationship);
			SetModify();
			return relationship;
		}

		// 他のリレーションを同じ Id で取り込む (Target は指定のもの)
		internal CT_Relationship Import(CT_Relationship source, string target) {
			CT_Relationship relationship = new CT_Relationship();
			relationship.SetParent(this, "Relationship");
			// Unlike Add, this numbers no new Id and checks no existing Id.
			relationship.Copy(source);
			// When the source had no Target, an attribute is created and registered through
			// LearnAttribute before its value is set.
			if (relationship.Target == null) {
				relationship.Target = new XlsxBaseAttr();
				relationship.LearnAttribute("Target", null, relationship.Target, true);
			}
			relationship.Target.value = target;
			mainNodeList.Add(relationship);
			SetModify();
			return relationship;
		}

		// リレーションの削除
		internal void Remove(CT_Relationship relationship) {
			// SetModify runs only when the item was in the list, so removing an unknown entry
			// leaves the part unmarked.
			if (mainNodeList.Remove(relationship)) {
				SetModify();
			}
		}

		// Id でリレーションを探す（大文字小文字は区別しない）。index にその位置が入る
		internal CT_Relationship SelectId(string id, ref int index) {
			for (int i = 0; i < mainNodeList.Count; i++) {
				CT_Relationship relationship = (CT_Relationship)mainNodeList[i];
				// The comparison ignores case, so "RID2" finds "rId2". Entries without a valid Id
				// are skipped.
				if (XlsxBaseAttr.IsValid(relationship.Id) && string.Compare(relationship.Id.value, id, true) == 0) {
					index = i;
					return relationship;
				}
			}
			// An index of -1 with a null result means no entry has that Id.
			index = -1;
			return null;
		}

		// リレーションのパートを書き出す
		internal bool SetElementData(XmlsEntry entry, XlsxXml xml, string namespaceURI) {
			return SetDefaultElementData(entry, xml, namespaceURI);
		}
	}

	/// <summary>
	/// リレーション1つ (Relationship)。xmlsEntry に参照先のエントリが入る。
	/// </summary>
	internal class CT_Relationship : XlsxBase {
		internal XlsxBaseAttr Id;
		internal XlsxBaseAttr Type;
		internal XlsxBaseAttr Target;
		internal XlsxBaseAttr TargetMode;
		internal XmlsEntry xmlsEntry;   /* 参照先のエントリ */

		public CT_Relationship() {
		}

		public CT_Relationship(XmlReader reader, XlsxBase parent) {
			SetParent(parent, null);
			GetElementData(reader);
		}

		// XML読み込みリーダーによるプロパティのセット
		internal override bool GetElementData(XmlReader reader) {
			SetOriginalNodeName(reader);
			if (reader.HasAttributes) {
				int attrCount = reader.AttributeCount;
				for (int i = 0; i < attrCount; i++) {
					reader.MoveToAttribute(i);
					// Known attributes go to typed fields; any other attribute is kept by
					// LearnAttribute.
					switch (reader.Name) {
					case "Id":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.Id, reader);
						break;
					case "Type":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.Type, reader);
						break;
					case "Target":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.Target, reader);
						break;
					case "TargetMode":
						GET_ELEMNTDATA_MACRO_ATTRIBUTES(ref this.TargetMode, reader);
						break;
					default:
						LearnAttribute(reader.Name, reader.Value);
						break;
					}
				}
				reader.MoveToElement();
			}
			if (reader.IsEmptyElement) {
				return true;
			}
			while (reader.Read()) {
				if (reader.NodeType == XmlNodeType.EndElement) {
					break;
				}
				if (reader.NodeType == XmlNodeType.Element) {
					// A Relationship has no typed children, so any child element is kept as a
					// default node.
					AppendDefaultNodeList(reader);
				}
			}
			return true;
		}
	}
}
