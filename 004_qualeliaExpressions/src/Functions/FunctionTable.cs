/*
 * Static catalogue of the built-in operators and functions as FunctionInfo arrays, plus a sorted
 * list of plugin functions. It serves three jobs: finding a FunctionInfo by FunctionType, building
 * the matching IExpressionFunction object, and filling a Windows Forms TreeView with categorised,
 * name-sorted function nodes. PopulateTree gathers each category through GetOperator and
 * GetFunction, then adds plugin and server functions. Last, it copies every function node into an
 * "all" category that is placed first. Lookups scan the arrays linearly and return the first
 * match.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using qualelia.Expressions.Plugin;
using qualelia.Utility;

namespace qualelia.Expressions.Functions
{
	public class FunctionTable
	{
		#region Static function table

        /// <summary>
        /// Each entry gives a FunctionType, its text form and its result type: Analog for
        /// arithmetic, Digital for comparisons and logic. GetOperator searches only this array, in
        /// order, so a FunctionType should appear here at most once.
        /// </summary>
        public static FunctionInfo[] Operators = new FunctionInfo[]{
                new FunctionInfo(
                    7,"*",FunctionType.Multiply,
                    ResultTypeEnum.Analog,"OpMul"),
                new FunctionInfo(
                    7,"/",FunctionType.Divide,
                    ResultTypeEnum.Analog,"OpDiv"),
                new FunctionInfo(
                    6,"+",FunctionType.Add,
                    ResultTypeEnum.Analog,"OpPlus"),
                new FunctionInfo(
                    6,"-",FunctionType.Subtract,
                    ResultTypeEnum.Analog,"OpMin"),
                new FunctionInfo(
                    5,">=",FunctionType.GreaterOrEqual,
                    ResultTypeEnum.Digital,"OpGE"),
                new FunctionInfo(
                    5,"<=",FunctionType.LessOrEqual,
                    ResultTypeEnum.Digital,"OpLE"),
                new FunctionInfo(
                    4,"<>",FunctionType.NotEqual,
                    ResultTypeEnum.Digital,"OpNE"),
                new FunctionInfo(
                    5,">",FunctionType.Greater,
                    ResultTypeEnum.Digital,"OpG"),
                new FunctionInfo(
                    5,"<",FunctionType.Less,
                    ResultTypeEnum.Digital,"OpL"),
                new FunctionInfo(
                    4,"=",FunctionType.Equal,
                    ResultTypeEnum.Digital,"OpE"),
                new FunctionInfo(
                    3,"AND",FunctionType.And,
                    ResultTypeEnum.Digital,"OpAnd"),
                new FunctionInfo(
                    2,"XOR",FunctionType.Xor,
                    ResultTypeEnum.Digital,"OpXor"),
                new FunctionInfo(
                    1,"OR",FunctionType.Or,
                    ResultTypeEnum.Digital,"OpOr")
            };

		/// <summary>
		/// Named functions, searched by GetFunction after TechnoFunctions. Delay, VarDelay and
		/// SampleAndHold are marked Keep, so ExpressionFunction.IsDigital takes their digital flag
		/// from the first argument. SampleAndHold is registered under FunctionType.Hold, which
		/// CreateFunction maps to SampleAndHoldFunction.
		/// </summary>
		public static FunctionInfo[] Functions = new FunctionInfo[]{
                new FunctionInfo(
                    "Mod",2,2,FunctionType.Mod,
                    ResultTypeEnum.Analog,"FuncMod"),
                new FunctionInfo(
                    "Min2",2,2,FunctionType.Min2,
                    ResultTypeEnum.Analog,"FuncMin2"),
                new FunctionInfo(
                    "Max2",2,2,FunctionType.Max2,
                    ResultTypeEnum.Analog,"FuncMax2"),
                new FunctionInfo(
                    "Min",1,2,FunctionType.Min,
                    ResultTypeEnum.Analog,"FuncMin"),
                new FunctionInfo(
                    "Max",1,2,FunctionType.Max,
                    ResultTypeEnum.Analog,"FuncMax"),
                new FunctionInfo(
                    "Pow",2,2,FunctionType.Pow,
                    ResultTypeEnum.Analog,"FuncPow"),
                new FunctionInfo(
                    "Abs",1,1,FunctionType.Abs,
                    ResultTypeEnum.Analog,"FuncAbs"),
                new FunctionInfo(
                    "Sin",1,1,FunctionType.Sin,
                    ResultTypeEnum.Analog,"FuncSin"),
                new FunctionInfo(
                    "Cos",1,1,FunctionType.Cos,
                    ResultTypeEnum.Analog,"FuncCos"),
                new FunctionInfo(
                    "Tan",1,1,FunctionType.Tan,
                    ResultTypeEnum.Analog,"FuncTan"),
                new FunctionInfo(
                    "Asin",1,1,FunctionType.ASin,
                    ResultTypeEnum.Analog,"FuncAsin"),
                new FunctionInfo(
                    "Acos",1,1,FunctionType.ACos,
                    ResultTypeEnum.Analog,"FuncAcos"),
                new FunctionInfo(
                    "Atan",1,1,FunctionType.ATan,
                    ResultTypeEnum.Analog,"FuncAtan"),
                new FunctionInfo(
                    "Sqrt",1,1,FunctionType.Sqrt,
                    ResultTypeEnum.Analog,"FuncSqrt"),
                new FunctionInfo(
                    "Log10",1,1,FunctionType.Log10,
                    ResultTypeEnum.Analog,"FuncLog10"),
                new FunctionInfo(
                    "Log",1,1,FunctionType.Log,
                    ResultTypeEnum.Analog,"FuncLog"),
                new FunctionInfo(
                    "Exp",1,1,FunctionType.Exp,
                    ResultTypeEnum.Analog,"FuncExp"),
                new FunctionInfo(
                    "Sign",1,1,FunctionType.Sign,
                    ResultTypeEnum.Analog,"FuncSign"),
                new FunctionInfo(
                    "Not",1,1,FunctionType.Not,
                    ResultTypeEnum.Digital,"FuncNot"),
                new FunctionInfo(
                    "Pi",0,0,FunctionType.Pi,
                    ResultTypeEnum.Analog,"FuncPi"),
                new FunctionInfo(
                    "t",0,0,FunctionType.T,
                    ResultTypeEnum.Analog,"FuncT"),
                new FunctionInfo(
                    "GetIntBit",2,2,FunctionType.GetIntBit,
                    ResultTypeEnum.Digital,"FuncGetIntBit"),
                new FunctionInfo(
                    "GetFloatBit",2,2,FunctionType.GetFloatBit,
                    ResultTypeEnum.Digital,"FuncGetFloatBit"),
                new FunctionInfo(
                    "Diff",1,1,FunctionType.Diff,
                    ResultTypeEnum.Analog,"FuncDiff"),
                new FunctionInfo(
                    "PulseFreq",2,2,FunctionType.PulseFreq,
                    ResultTypeEnum.Analog,"FuncPulseFreq"),
                new FunctionInfo(
                    "Int",1,2,FunctionType.Int,
                    ResultTypeEnum.Analog,"FuncInt"),
                new FunctionInfo(
                    "LP",2,2,FunctionType.LP,
                    ResultTypeEnum.Analog,"FuncLP"),
                new FunctionInfo(
                    "Count",2,5,FunctionType.Count,
                    ResultTypeEnum.Analog,"FuncCount"),
                new FunctionInfo(
                    "LimitAlarm",4,4,FunctionType.LimitAlarm,
                    ResultTypeEnum.Digital,"FuncLimitAlarm"),
                new FunctionInfo(
                    "WindowAlarm",6,6,FunctionType.WindowAlarm,
                    ResultTypeEnum.Digital,"FuncWindowAlarm"),
                new FunctionInfo(
                    "True",0,0,FunctionType.True,
                    ResultTypeEnum.Digital,"FuncTrue"),
                new FunctionInfo(
                    "False",0,0,FunctionType.False,
                    ResultTypeEnum.Digital,"FuncFalse"),
                new FunctionInfo(
                    "If",3,3,FunctionType.If,
                    ResultTypeEnum.Analog,"FuncIf"),
                new FunctionInfo(
                    "DWORD",2,2,FunctionType.DWORD,
                    ResultTypeEnum.Analog,"FuncDWORD"),
                new FunctionInfo(
                    "MaxInTime",2,2,FunctionType.MaxInTime,
                    ResultTypeEnum.Analog,"FuncMaxInTime"),
                new FunctionInfo(
                    "MinInTime",2,2,FunctionType.MinInTime,
                    ResultTypeEnum.Analog,"FuncMinInTime"),
                new FunctionInfo(
                    "AvgInTime",2,2,FunctionType.AvgInTime,
                    ResultTypeEnum.Analog,"FuncAvgInTime"),
                new FunctionInfo(
                    "StddevInTime",2,2,FunctionType.StddevInTime,
                    ResultTypeEnum.Analog,"FuncStddevInTime"),
                new FunctionInfo(
                    "MAvg",2,2,FunctionType.MAvg,
                    ResultTypeEnum.Analog,"FuncMAvg"),
                new FunctionInfo(
                    "OneShot",1,1,FunctionType.OneShot,
                    ResultTypeEnum.Digital,"FuncOneShot"),
                new FunctionInfo(
                    "SetReset",2,3,FunctionType.SetReset,
                    ResultTypeEnum.Digital,"FuncSetReset"),
                new FunctionInfo(
                    "Delay",2,2,FunctionType.Delay,
                    ResultTypeEnum.Keep,"FuncDelay"),
                new FunctionInfo(
                    "VarDelay",2,3,FunctionType.VarDelay,
                    ResultTypeEnum.Keep,"FuncVarDelay"),
                new FunctionInfo(
                    "Truncate",1,1,FunctionType.Truncate,
                    ResultTypeEnum.Analog,"FuncTruncate"),
                new FunctionInfo(
                    "SampleAndHold",2,3,FunctionType.Hold,
                    ResultTypeEnum.Keep,"FuncHold"),
                new FunctionInfo(
                    "ElapsedTime",2,2,FunctionType.ElapsedTime,
                    ResultTypeEnum.Analog,"FuncElapsedTime"),
                new FunctionInfo(
                    "ExtendPulse",2,2,FunctionType.ExtendPulse,
                    ResultTypeEnum.Digital,"FuncExtendPulse"),
                new FunctionInfo(
                    "TriggerEdge",4,4,FunctionType.TriggerEdge,
                    ResultTypeEnum.Digital,"FuncTriggerEdge"),
                new FunctionInfo(
                    "TriggerLevel",4,4,FunctionType.TriggerLevel,
                    ResultTypeEnum.Digital,"FuncTriggerLevel"),
                new FunctionInfo(
                    "TriggerConstant",4,4,FunctionType.TriggerConstant,
                    ResultTypeEnum.Digital,"FuncTriggerConstant"),
                new FunctionInfo(
                    "TriggerChangeRate",4,4,FunctionType.TriggerChangeRate,
                    ResultTypeEnum.Digital,"FuncTriggerChangeRate"),
                new FunctionInfo(
                    "Eff",2,2,FunctionType.Eff,
                    ResultTypeEnum.Analog,"FuncEff")
            };

		/// <summary>
		/// Kept outside both arrays, so GetOperator and GetFunction never return it and it never
		/// appears in the tree. CreateFunction still builds a UnaryMinFunction for its type.
		/// </summary>
		public static FunctionInfo UnaryMinInfo = new FunctionInfo(
            0,"Unary -",1,1,FunctionType.UnaryMin,
            ResultTypeEnum.Analog, "" );

        /// <summary>
        /// Searched before Functions by GetFunction, so an entry here would shadow an entry of the
        /// same type there. All three entries are placed in the tree's misc group.
        /// </summary>
        public static FunctionInfo[] TechnoFunctions = new FunctionInfo[]{
                new FunctionInfo(
                    "Technostring",2,2,FunctionType.Technostring,
                    ResultTypeEnum.Analog,"FuncTechnostring"),
                new FunctionInfo(
                    "AsciiValue",2,2,FunctionType.AsciiValue,
                    ResultTypeEnum.Analog,"FuncAsciiValue"),
                new FunctionInfo(
                    "TechnostringStatus",1,1,FunctionType.TechnoStatus,
                    ResultTypeEnum.Digital,"FuncTechnoStatus"),
            };

        /// <summary>
        /// Maps a plugin name string to a PluginFunctionInfo array, as the casts in PopulateTree
        /// require. Because SortedList orders by key, plugin sub-nodes appear in key order, and one
        /// reserved key is routed to AddServerFunctions.
        /// </summary>
        public static SortedList PluginFunctions = new SortedList();

        /// <summary>
        /// Static default instance that callers can replace; nothing in this class reads it.
        /// </summary>
        public static IPluginManager PluginManager = new DummyPluginManager();


		#endregion

        #region TreeView population

		/// <summary>
		/// Orders FunctionInfo entries by Name with string.CompareTo, which is culture-sensitive.
		/// It casts both sides, so every item sorted with it must be a non-null FunctionInfo.
		/// </summary>
		class FunctionComparer : IComparer 
		{
			#region IComparer Members

			public int Compare(object x, object y)
			{
				FunctionInfo fi1 = (FunctionInfo)x;
				FunctionInfo fi2 = (FunctionInfo)y;
				return fi1.Name.CompareTo(fi2.Name);
			}

			#endregion
 		}

        #region TreeNodeComparer
        /// <summary>
        /// Orders tree nodes by their displayed Text; used only for the combined "all" category.
        /// </summary>
        class TreeNodeComparer : IComparer<TreeNode>
        {
            #region IComparer Members

            public int Compare(TreeNode x, TreeNode y)
            {
                return x.Text.CompareTo(y.Text);
            }

            #endregion
        }
        #endregion

		/// <summary>
		/// Clears the tree and rebuilds it from scratch, so it can be called again to refresh. The
		/// order matters: AddServerFunctions finds categories by their Tag strings among the
		/// top-level nodes, so those categories must exist first. The "all" category is built last
		/// from every other node, then inserted at index 0.
		/// </summary>
		public static void PopulateTree(TreeView tree)
		{
			// Suspends redraw while many nodes are added; EndUpdate at the end resumes it.
			tree.BeginUpdate();
			tree.Nodes.Clear();
            tree.ImageList = DiagnoseTreeImageList.FunctionList;

			IComparer fc = new FunctionComparer();
            // Capacity is only a hint; the same list is cleared and refilled for each category.
            ArrayList ar = new ArrayList(Functions.Length + Operators.Length);

			// Add logical group
			ar.Clear();
			// Operators must be fetched with GetOperator and functions with GetFunction. A wrong
			// lookup returns null, and the comparer would then fail on null.Name during Sort.
			ar.AddRange(new FunctionInfo[]{
					   GetOperator(FunctionType.Or),
					   GetOperator(FunctionType.Xor),
					   GetOperator(FunctionType.And),
					   GetOperator( FunctionType.NotEqual),
					   GetOperator(FunctionType.Equal),
					   GetOperator(FunctionType.GreaterOrEqual),
					   GetOperator(FunctionType.Greater),
					   GetOperator(FunctionType.LessOrEqual),
					   GetOperator(FunctionType.Less),
					   GetFunction(FunctionType.Not),
					   
					   GetFunction(FunctionType.True),
					   GetFunction(FunctionType.False),
					   
					   GetFunction(FunctionType.If),
					   GetFunction(FunctionType.OneShot),
					   GetFunction(FunctionType.SetReset)
				   });
			// Sorts by name, so the order written above does not matter.
			ar.Sort(fc);

			// The label is localized, but the Tag keeps the fixed key. AddServerFunctions matches
			// server functions' Category against that Tag, so it must stay unlocalized.
			TreeNode cat = new TreeNode(Localizer.GetString("CatLogical"), 2, 3);
            cat.Tag = "CatLogical";
			// Each node gets the function's Name as text and the FunctionInfo as Tag.
			AddNodes(cat.Nodes, ar);
			tree.Nodes.Add(cat);

            // Add math group
			ar.Clear();
			ar.AddRange(new FunctionInfo[]{
					   GetOperator( FunctionType.Subtract),
					   GetOperator(FunctionType.Add),
					   GetOperator(FunctionType.Divide),
					   GetOperator(FunctionType.Multiply),
					   GetFunction(FunctionType.Mod),
					   GetFunction(FunctionType.Abs),
					   GetFunction(FunctionType.Pow),
					   GetFunction(FunctionType.Sqrt),
					   GetFunction(FunctionType.Exp),
					   GetFunction(FunctionType.Log),
					   GetFunction(FunctionType.Log10),
					   GetFunction(FunctionType.Pi),
					   GetFunction(FunctionType.Diff),
					   GetFunction(FunctionType.Int),
					   GetFunction(FunctionType.Truncate)
				   });
			ar.Sort(fc);

			cat = new TreeNode(Localizer.GetString("CatMath"), 2, 3);
            cat.Tag = "CatMath";
			AddNodes(cat.Nodes, ar);
			tree.Nodes.Add(cat);

            // Add goniometric group
			ar.Clear();
			// Pi is also listed in the math group, so it gets a node in both categories.
			ar.AddRange(new FunctionInfo[]{
					   GetFunction(FunctionType.ACos),
					   GetFunction(FunctionType.ASin),
					   GetFunction(FunctionType.ATan),
					   GetFunction(FunctionType.Cos),
					   GetFunction(FunctionType.Sin),
					   GetFunction(FunctionType.Tan),
					   GetFunction(FunctionType.Pi)
				   });
			ar.Sort(fc);
			cat = new TreeNode(Localizer.GetString("CatGonio"), 2, 3);
            cat.Tag = "CatGonio";
			AddNodes(cat.Nodes, ar);
			tree.Nodes.Add(cat);

            // Add stats group
			ar.Clear();
			ar.AddRange(new FunctionInfo[]{
					   GetFunction(FunctionType.Min),
					   GetFunction(FunctionType.Min2),
					   GetFunction(FunctionType.MinInTime),
					   GetFunction(FunctionType.Max),
					   GetFunction(FunctionType.Max2),
					   GetFunction(FunctionType.MaxInTime),
					   GetFunction(FunctionType.AvgInTime),
					   GetFunction(FunctionType.MAvg),
					   GetFunction(FunctionType.StddevInTime)
				   });
			ar.Sort(fc);
			cat = new TreeNode(Localizer.GetString("CatStat"), 2, 3);
            cat.Tag = "CatStat";
			AddNodes(cat.Nodes, ar);
			tree.Nodes.Add(cat);

            // Add trigger group
			ar.Clear();
			ar.AddRange(new FunctionInfo[]{
					   GetFunction(FunctionType.TriggerLevel),
					   GetFunction(FunctionType.TriggerEdge),
					   GetFunction(FunctionType.TriggerConstant),
                       GetFunction(FunctionType.TriggerChangeRate)
				   });
			ar.Sort(fc);
			cat = new TreeNode(Localizer.GetString("CatTrigger"), 2, 3);
            cat.Tag = "CatTrigger";
			AddNodes(cat.Nodes, ar);
			tree.Nodes.Add(cat);

            // Add misc group
			ar.Clear();
			// Technostring, AsciiValue and TechnoStatus come from TechnoFunctions, which
			// GetFunction searches first.
			ar.AddRange(new FunctionInfo[]{
					   GetFunction(FunctionType.Sign),
					   GetFunction(FunctionType.T),
					   GetFunction(FunctionType.GetIntBit),
					   GetFunction(FunctionType.GetFloatBit),
					   GetFunction(FunctionType.Technostring),
					   GetFunction(FunctionType.LP),
					   GetFunction(FunctionType.PulseFreq),
					   GetFunction(FunctionType.Count),
					   GetFunction(FunctionType.LimitAlarm),
					   GetFunction(FunctionType.WindowAlarm),
					   GetFunction(FunctionType.DWORD),
					   GetFunction(FunctionType.Delay),
					   GetFunction(FunctionType.VarDelay),
					   GetFunction(FunctionType.Hold),
					   GetFunction(FunctionType.AsciiValue),
					   GetFunction(FunctionType.TechnoStatus),
					   GetFunction(FunctionType.ElapsedTime),
					   GetFunction(FunctionType.ExtendPulse),
					   GetFunction(FunctionType.Eff)
				   });
			ar.Sort(fc);

			cat = new TreeNode(Localizer.GetString("CatMisc"), 2, 3);
            cat.Tag = "CatMisc";
			AddNodes(cat.Nodes, ar);
			tree.Nodes.Add(cat);

            // plugins
            TreeNode plugins = new TreeNode("Plugins", 2, 3);
            plugins.Tag = "Plugins";
            // Walks the SortedList by index, which visits the keys in sorted order.
            for (int i = 0; i < PluginFunctions.Count; i++)
            {
                string name = (string)PluginFunctions.GetKey(i);
                // The reserved server key does not get a sub-node of its own. Its functions are
                // merged into the existing categories, which is why the categories are built
                // first.
                if (name == "~qualeliaPDAServer~")
                {
                    AddServerFunctions(tree, (PluginFunctionInfo[])PluginFunctions.GetByIndex(i));
                }
                else
                {
                    // Every other plugin gets a sub-node named by its key. It holds one child per
                    // function, in array order and unsorted, and each child is tagged with its
                    // PluginFunctionInfo.
                    TreeNode ptreenode = new TreeNode(name, 2, 3);
                    PluginFunctionInfo[] pfi = (PluginFunctionInfo[])PluginFunctions.GetByIndex(i);
                    for (int j = 0; j < pfi.Length; j++)
                    {
                        TreeNode pfnode = new TreeNode(pfi[j].Name, 1, 1);
                        pfnode.Tag = pfi[j];
                        ptreenode.Nodes.Add(pfnode);
                    }
                    plugins.Nodes.Add(ptreenode);
                }
            }

            tree.Nodes.Add(plugins);

            // All functions
            List<TreeNode> allFunctions = new List<TreeNode>();
            // Collects copies of every function node under all top-level nodes, plugins and server
            // entries included. This runs before the "all" node exists, so that category does not
            // copy itself.
            AddAllFunctions(tree.Nodes, allFunctions);

            cat = new TreeNode(Localizer.GetString("CatAll"), 2, 3);
            cat.Tag = "CatAll";
            // Sorted by displayed text, so entries from different categories interleave
            // alphabetically.
            allFunctions.Sort(new TreeNodeComparer());
            cat.Nodes.AddRange(allFunctions.ToArray());

            // Inserted at position 0 so the combined category shows first, above the grouped ones.
            tree.Nodes.Insert(0, cat);


			tree.EndUpdate();

		}

        /// <summary>
        /// Every entry is cast to qualeliaPdaServerFunctionInfo, so an entry of another type throws
        /// InvalidCastException. Only top-level nodes are searched, and the first whose string Tag
        /// equals the entry's Category receives it. An entry whose category is not found is skipped
        /// without error.
        /// </summary>
        internal static void AddServerFunctions(TreeView tree, PluginFunctionInfo[] functions)
        {
            foreach (PluginFunctionInfo pfi in functions)
            {
                qualeliaPdaServerFunctionInfo fi = (qualeliaPdaServerFunctionInfo)pfi;
                TreeNode nodeCat = null;
                foreach (TreeNode node in tree.Nodes)
                {
                    // Tags that are not strings become null here and so match only a null
                    // Category.
                    string s = node.Tag as string;
                    if (s == fi.Category)
                    {
                        nodeCat = node;
                        break;
                    }
                }

                if (nodeCat != null)
                {
                    TreeNode tn = new TreeNode(fi.Name, 1, 1);
                    tn.Tag = fi;
                    int j = 0;
                    // Finds the first existing child whose text sorts after the new name, which
                    // keeps the category alphabetical. Example: with children "Abs" and "Sqrt",
                    // "Pow" compares greater than "Abs" and less than "Sqrt", so j stops at 1 and
                    // "Pow" goes between them. A name equal to an existing one is placed after it.
                    for (; j < nodeCat.Nodes.Count; j++)
                    {
                        if (fi.Name.CompareTo(nodeCat.Nodes[j].Text) < 0)
                            break;
                    }

                    // When no child sorts after the new name, j equals the count and the node is
                    // appended.
                    if (j == nodeCat.Nodes.Count)
                        nodeCat.Nodes.Add(tn);
                    else
                        nodeCat.Nodes.Insert(j, tn);
                }
            }
        }

        /// <summary>
        /// Depth-first walk over a node collection. Every node tagged with a FunctionInfo or
        /// PluginFunctionInfo is copied into the list, and the children of such nodes are not
        /// visited. Other nodes, such as categories and plugin groups, are descended into when they
        /// have children. Copies are needed because a TreeNode can belong to only one collection at
        /// a time.
        /// </summary>
        internal static void AddAllFunctions(TreeNodeCollection nodes, List<TreeNode> allFunctions)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.Tag is PluginFunctionInfo || node.Tag is FunctionInfo)
                {
                    // The copy keeps the text, both image indices and the same Tag object, so
                    // selecting it gives the same function as the original.
                    TreeNode copyNode = new TreeNode(node.Text, node.ImageIndex, node.SelectedImageIndex);
                    copyNode.Tag = node.Tag;
                    allFunctions.Add(copyNode);
                }
                else if (node.Nodes.Count > 0)
                {
                    AddAllFunctions(node.Nodes, allFunctions);
                }
            }
        }

		/// <summary>
		/// Builds one node per FunctionInfo in list order, which the caller has already sorted, and
		/// adds them in a single AddRange call.
		/// </summary>
		private static void AddNodes(TreeNodeCollection nodeList, ArrayList funcList)
		{
			TreeNode[] nodes = new TreeNode[funcList.Count];
			for (int i = 0; i < nodes.Length; i++)
			{
				FunctionInfo fi = (FunctionInfo)funcList[i];
				nodes[i] = new TreeNode(fi.Name, 1, 1);
				nodes[i].Tag = fi;
			}
			nodeList.AddRange(nodes);
		}

		/// <summary>
		/// Convenience overload that passes no argument list.
		/// </summary>
		public static IExpressionFunction CreateFunction(FunctionInfo info)
		{
			return CreateFunction(info, null);
		}

		/// <summary>
		/// Maps info.type to a concrete function class and hands it the same FunctionInfo. Every
		/// call builds a new object, which matters because ExpressionFunction keeps per-instance
		/// state (bInitialized, args, ins) between evaluations. Any type without a case returns
		/// null, so callers must check the result.
		/// </summary>
		internal static IExpressionFunction CreateFunction(FunctionInfo info, ArrayList args)
		{
			IExpressionFunction retVal = null;

			switch (info.type)
			{
				case FunctionType.Abs: retVal = new AbsFunction(info); break;
				case FunctionType.ACos: retVal = new ACosFunction(info); break;
				case FunctionType.Add: retVal = new AddFunction(info); break;
				case FunctionType.And: retVal = new AndFunction(info); break;
				case FunctionType.ASin: retVal = new ASinFunction(info); break;
				case FunctionType.ATan: retVal = new ATanFunction(info); break;
				case FunctionType.Cos: retVal = new CosFunction(info); break;
				case FunctionType.Divide: retVal = new DivideFunction(info); break;
				case FunctionType.Equal: retVal = new EqualFunction(info); break;
				case FunctionType.Exp: retVal = new ExpFunction(info); break;
				case FunctionType.Greater: retVal = new GreaterFunction(info); break;
				case FunctionType.GreaterOrEqual: retVal = new GreaterOrEqualFunction(info); break;
				case FunctionType.Less: retVal = new LessFunction(info); break;
				case FunctionType.LessOrEqual: retVal = new LessOrEqualFunction(info); break;
				case FunctionType.Log: retVal = new LogFunction(info); break;
				case FunctionType.Log10: retVal = new Log10Function(info); break;
				case FunctionType.Max: retVal = new MaxFunction(info); break;
				case FunctionType.Min: retVal = new MinFunction(info); break;
				case FunctionType.Max2: retVal = new Max2Function(info); break;
				case FunctionType.Min2: retVal = new Min2Function(info); break;
				case FunctionType.Mod: retVal = new ModFunction(info); break;
				case FunctionType.Multiply: retVal = new MultiplyFunction(info); break;
				case FunctionType.Not: retVal = new NotFunction(info); break;
				case FunctionType.NotEqual: retVal = new NotEqualFunction(info); break;
				case FunctionType.Or: retVal = new OrFunction(info); break;
				case FunctionType.Pow: retVal = new PowFunction(info); break;
				case FunctionType.Sign: retVal = new SignFunction(info); break;
				case FunctionType.Sin: retVal = new SinFunction(info); break;
				case FunctionType.Sqrt: retVal = new SqrtFunction(info); break;
				case FunctionType.Subtract: retVal = new SubtractFunction(info); break;
				case FunctionType.Tan: retVal = new TanFunction(info); break;
				case FunctionType.UnaryMin: retVal = new UnaryMinFunction(info); break;
				case FunctionType.Xor: retVal = new XorFunction(info); break;
				case FunctionType.GetIntBit: retVal = new GetIntBitFunction(info); break;
				case FunctionType.GetFloatBit: retVal = new GetFloatBitFunction(info); break;
				case FunctionType.Diff: retVal = new DiffFunction(info); break;
				case FunctionType.PulseFreq: retVal = new PulseFreqFunction(info); break;
				case FunctionType.Int: retVal = new IntFunction(info); break;
				case FunctionType.LP: retVal = new LPFunction(info); break;
				case FunctionType.Count: retVal = new CountFunction(info); break;
				case FunctionType.LimitAlarm: retVal = new LimitAlarmFunction(info); break;
				case FunctionType.WindowAlarm: retVal = new WindowAlarmFunction(info); break;
				case FunctionType.If: retVal = new IfFunction(info); break;
				case FunctionType.DWORD: retVal = new DwordFunction(info); break;
				case FunctionType.MinInTime: retVal = new MinInTimeFunction(info); break;
				case FunctionType.MaxInTime: retVal = new MaxInTimeFunction(info); break;
				case FunctionType.AvgInTime: retVal = new AvgInTimeFunction(info); break;
				case FunctionType.StddevInTime: retVal = new StddevInTimeFunction(info); break;
				case FunctionType.MAvg: retVal = new MAvgFunction(info); break;
				case FunctionType.OneShot: retVal = new OneShotFunction(info); break;
				case FunctionType.SetReset: retVal = new SetResetFunction(info); break;
				case FunctionType.Delay: retVal = new DelayFunction(info); break;
				case FunctionType.VarDelay: retVal = new VarDelayFunction(info); break;
				case FunctionType.Truncate: retVal = new TruncateFunction(info); break;
				case FunctionType.Hold: retVal = new SampleAndHoldFunction(info); break;
				case FunctionType.ElapsedTime: retVal = new ElapsedTimeFunction(info); break;
                case FunctionType.ExtendPulse: retVal = new ExtendPulseFunction(info); break;
                case FunctionType.TriggerEdge: retVal = new TriggerEdgeFunction(info); break;
                case FunctionType.TriggerLevel: retVal = new TriggerLevelFunction(info); break;
                case FunctionType.TriggerConstant: retVal = new TriggerConstantFunction(info); break;
                case FunctionType.TriggerChangeRate: retVal = new TriggerChangeRateFunction(info); break;
                case FunctionType.Eff: retVal = new EffFunction(info); break;
			}
			return retVal;
		}

		/// <summary>
		/// Linear scan of Operators that returns the first entry of the given type, or null if none
		/// is found. Types that live in Functions, such as Not, are not found here.
		/// </summary>
		public static FunctionInfo GetOperator(FunctionType ft)
		{
			FunctionInfo retval = null;
			for (int i = 0; i < Operators.Length; i++)
			{
				if (Operators[i].type == ft)
				{
					retval = Operators[i];
					break;
				}
			}
			return retval;
		}

		/// <summary>
		/// Checks TechnoFunctions before Functions and returns the first match, or null. It never
		/// searches Operators or UnaryMinInfo.
		/// </summary>
		public static FunctionInfo GetFunction(FunctionType ft)
		{
            foreach (FunctionInfo finfo in TechnoFunctions)
            {
                if (finfo.type == ft)
                {
                    return finfo;
                }
            }

			foreach (FunctionInfo finfo in Functions)
			{
				if (finfo.type == ft)
				{
					return finfo;
				}
			}
			return null;
		}
		#endregion
	}
}
