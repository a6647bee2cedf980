		/// <summary>
		/// Analog channel that adds a non-negative address and a raw data type to a scaled signal.
		/// The address lives in the base offset field. The type travels as text: the getter names
		/// it and the setter parses the name back. SerializeSettings handles the base settings
		/// first, then the offset and the type string, and on reading converts the string back into
		/// the type.
		/// </summary>
		[System.Serializable]
		public class AnalogChannel2 : ScaledSignal
		{
			public AnalogChannel2(SignalLink signalLink, int num) : base(signalLink, num)
			{
			}
			/// <summary>
			/// Goes through the Address setter, so a negative offset is stored as 0.
			/// </summary>
			public AnalogChannel2(SignalLink signalLink, int num, int offset, IoDataType type, string name, string unit) : base(signalLink, num)
			{
				this.Address = offset;
				this.type = type;
				this.name = name;
				this.unit = unit;
			}
			public AnalogChannel2(SignalLink signalLink, int num, int offset, IoDataType type) : base(signalLink, num)
			{
				this.Address = offset;
				this.type = type;
			}

			public virtual int Address {
				get {
					return base.offset;
				}
				set {
					// Negative addresses clamp to 0, so -4 stores 0; the setter sets no upper
					// bound.
					if (value < 0) value = 0;
					base.offset = value;
				}
			}

			public string RawDataTypeString
			{
				get
				{
					// FLOAT_S5 and FLOAT both give "FLOAT", so a round trip through the setter
					// turns FLOAT_S5 into FLOAT. Unlisted types fall back to their enum name.
					switch (this.type)
					{
						case IoDataType.Int: return "INT";
						case IoDataType.FLOAT_S5:
						case IoDataType.FLOAT: return "FLOAT";
						case IoDataType.DWORD: return "DWORD";
						case IoDataType.BYTE: return "BYTE";
						case IoDataType.WORD: return "WORD" ;
						case IoDataType.DINT: return "DINT";
						case IoDataType.INT_B: return "INT_B";
						case IoDataType.WORD_B: return "WORD_B";
						case IoDataType.DINT_B: return "DINT_B";
						case IoDataType.DWORD_B: return "DWORD_B";
						case IoDataType.FLOAT_B: return "FLOAT_B";
						case IoDataType.DOUBLE: return "DOUBLE";
						case IoDataType.FP_REAL: return "FP_REAL";
						default: return this.type.ToString();
					}
				}
				set
				{
					// Upper-casing makes matching case-insensitive, so "word_b" selects WORD_B. A
					// null value throws here. Any unknown name becomes FLOAT, and so does an enum
					// name returned by the getter's default branch.
					value = value.ToUpper();
					if (string.Compare(value, "FLOAT") == 0) this.type = IoDataType.FLOAT;
					else if (string.Compare(value, "INT") == 0) this.type = IoDataType.Int;
					else if (string.Compare(value, "BYTE") == 0) this.type = IoDataType.BYTE;
					else if (string.Compare(value, "WORD") == 0) this.type = IoDataType.WORD;
					else if (string.Compare(value, "DINT") == 0) this.type = IoDataType.DINT;
					else if (string.Compare(value, "DWORD") == 0) this.type = IoDataType.DWORD;
					else if (string.Compare(value, "INT_B") == 0) this.type = IoDataType.INT_B;
					else if (string.Compare(value, "WORD_B") == 0) this.type = IoDataType.WORD_B;
					else if (string.Compare(value, "DINT_B") == 0) this.type = IoDataType.DINT_B;
					else if (string.Compare(value, "DWORD_B") == 0) this.type = IoDataType.DWORD_B;
					else if (string.Compare(value, "FLOAT_B") == 0) this.type = IoDataType.FLOAT_B;
					else if (string.Compare(value, "DOUBLE") == 0) this.type = IoDataType.DOUBLE;
					else if (string.Compare(value, "FP_REAL") == 0) this.type = IoDataType.FP_REAL;
					else this.type = IoDataType.FLOAT;
				}
			}
			public override System.Xml.XmlElement CreateXmlElement(System.Xml.XmlDocument xmlDocument, bool saveSignal)
			{
				System.Xml.XmlElement xmlElement = null;
				xmlElement = base.CreateXmlElement(xmlDocument, saveSignal);
				return xmlElement;
			}
			public override void LoadXml(System.Xml.XmlNode xmlNode, int nr, bool fixingOld)
			{
				base.LoadXml(xmlNode, nr, fixingOld);
			}
			internal override void SerializeSettings(bool reading, SignalSerializer serializer)
			{
				string s = null;
				base.SerializeSettings(reading, serializer);
				// This writes the base offset field directly, so the Address setter's clamp is not
				// applied on this path.
				serializer.Exchange(reading, 101, ref this.offset, this.offset, 0, 134217727);
				// The current type is read as text before the call, so when writing, the stored
				// name reflects the live type.
				s = this.RawDataTypeString;
				serializer.Exchange(reading, 102, ref s, s, 100);
				// Only when reading is the text parsed back into the type through the setter's
				// mapping.
				if (reading) this.RawDataTypeString = s;
				int offs = 0;
				serializer.Exchange(reading, 103, ref offs, offs, 0, 31);
			}
		}
