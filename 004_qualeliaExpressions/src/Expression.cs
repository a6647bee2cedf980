/*
 * Parses expression text through a char pointer into a tree of items, then evaluates that tree
 * over time ranges. The unsafe constructor reads one argument and hands any operators to
 * ParseOperation, which regroups the items list into subexpressions until only the two operands of
 * the returned operator remain. ParseArgument recognises parentheses, numbers, bracketed channel
 * names, unary minus and named function calls, and builds nested Expression objects as needed.
 * Optimize unwraps single-item nodes and folds constant subtrees. GenerateRange or CreateRange run
 * CalculateRange, which asks each child for an iterator and lets the node's function combine them;
 * Clear drops the cached buffer so the next request recomputes.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections;
using System.Globalization;
using System.Windows.Forms;
using qualelia.Expressions.Data;
using qualelia.Expressions.Plugin;
using qualelia.Expressions.Functions;

namespace qualelia.Expressions
{
    /// <summary>
    /// A node of the parsed tree: items holds its operands in order and function combines them;
    /// with no function the node only wraps its single item.
    /// </summary>
    class Expression : ExpressionItem
    {
        /// <summary>
        /// Operands in left-to-right order; the parser appends to and regroups this list, and
        /// CalculateRange hands their iterators to function in this same order.
        /// </summary>
        protected ArrayList items;
        /// <summary>
        /// Holds the whole text from the constructor's start pointer to the end of the string, not
        /// just this node's part; GenerateRange passes it to the data buffer it creates.
        /// </summary>
        protected String expression;
        protected IExpressionFunction function;
        /// <summary>
        /// Set once CreateRange or GenerateRange has run; while set, GenerateRange reuses or
        /// refreshes channelData instead of building a new buffer, and only Clear resets it.
        /// </summary>
        protected bool bInitialized;
        /// <summary>
        /// Advances p past everything this node consumes and stops at the first text that is
        /// neither an argument nor an operator, such as ')' or ',', leaving that for the caller to
        /// check; syntax errors throw RawExpressionException carrying the current position.
        /// </summary>
        public unsafe Expression(ref char* p, ExpressionManager manager) : base(manager)
        {
            expression = new string(p);
            items = new ArrayList(4);
            ParseArgument(ref p);
            int op;
            // With no operator after the first argument, function stays null and the node just
            // wraps one item, which Optimize unwraps.
            op = ParseOperator(ref p);
            if (op >= 0)
            {
                ParseArgument(ref p);
                // ParseOperation groups every earlier operator into subexpressions and returns the
                // operator still joining the last two items; for 1+2*3 the items become 1 and
                // (2*3) and '+' is returned.
                op = ParseOperation(ref p, op, 0);
                function = FunctionTable.CreateFunction(FunctionTable.Operators[op]);
            }
        }
        /// <summary>
        /// Builds an already-grouped node for an operator pair, a unary minus or a function call;
        /// the passed list becomes this node's items.
        /// </summary>
        protected Expression(ExpressionManager manager, ArrayList items, IExpressionFunction function) : base(manager)
        {
            this.function = function;
            this.items = items;
        }
        /// <summary>
        /// Children are optimized first so constants bubble up from the leaves; the returned item
        /// replaces this node, so a caller must use the result rather than the original object.
        /// </summary>
        public IExpressionItem Optimize()
        {
            // Optimize into a constant if all items are constant
            for (int i=0; i<items.Count; i++)
            {
                if (items[i] is Expression)
                {
                    items[i] = ((Expression)items[i]).Optimize();
                }
            }
            // A node without a function only holds its single parsed argument, so that argument
            // stands in for the wrapper, as with '(5)'.
            if (function == null)
                return (IExpressionItem)items[0];
            // Plugin results are never folded into constants, even when every argument is
            // constant.
            if (function is PluginExpressionFunction)
                return this;
            
            // An empty item list counts as non-constant.
            bool constant = (items.Count > 0);
            foreach (IExpressionItem item in items)
            {
                constant = constant && item.Constant;
            }
            if (constant)
            {
                IChannelDataIterator ci;
                // With only constant inputs the value is the same at every time, so evaluating a
                // tiny range and reading its current value is enough; 2*3 becomes the constant 6.
                ci = GenerateRange(new TimeRange(0,1));
                if (Digital)
                    return new ExpressionConstant(ci.CurrentBool, manager);
                else
                    return new ExpressionConstant(ci.CurrentDouble, manager);
            }
            else
                return this;
        }
        /// <summary>
        /// Skips only spaces and tabs; it moves p and also returns it, so a caller can test the
        /// next character in a single expression.
        /// </summary>
        protected unsafe char* SkipWhiteSpace(ref char* p)
        {
            while (*p==' ' || *p=='\t') p++;
            return p;
        }
        /// <summary>
        /// On success p moves past the number; on failure p stays after the skipped whitespace and
        /// constant is 0. The pattern accepts a leading sign, so '-3' becomes one constant here
        /// before the unary minus branch of ParseArgument is reached, while '-[x]' is not.
        /// </summary>
        protected unsafe bool ParseConstant(ref char* p, out double constant)
        {
            //check if a constant is present at p
            const string constantExpression = @"^[+-]?([0-9]*\.?[0-9]+|[0-9]+\.?[0-9]*)([eE][+-]?[0-9]+)?";

            SkipWhiteSpace(ref p);

            //match constant in string, "123.01e+5 etc."
            String str = new String(p);
            // The '^' anchors the match at p: for '1.5e3*2' the match is '1.5e3' and p advances
            // five characters.
            Regex re = new Regex(constantExpression, RegexOptions.CultureInvariant);
            Match m = re.Match(str);
            if (m.Success)
            {
                // The invariant culture makes '.' the decimal separator whatever the user's
                // locale.
                if (Double.TryParse(m.Value,NumberStyles.Float, CultureInfo.InvariantCulture, out constant))
                {
                    p += m.Value.Length;
                    return true;
                }
            }
            constant = 0.0;
            return false;
        }
        /// <summary>
        /// Appends one parsed operand to the end of items and moves p past it. Alternatives are
        /// tried in this order: parenthesis, number, bracketed channel, unary minus,
        /// string-argument functions, table functions, plugin functions; if none matches it throws.
        /// </summary>
        protected unsafe void ParseArgument(ref char* p)
        {
            double constant;
            Expression subexp;
            SkipWhiteSpace(ref p);
            // Reaching the end where an operand is required, as in '1+', is an error.
            if (*p==0)
                throw new RawExpressionException(p);

            if (*p=='(')
            {
                p= p + 1;
                //create a new subexpression
                subexp = new Expression(ref p, manager);
                // The nested constructor stopped at the first character that is not an operator,
                // which has to be the closing ')'.
                if (*SkipWhiteSpace(ref p) != ')') 
                    throw new RawExpressionException(p);
                p = p + 1;
                items.Add(subexp); //store subexpression
            }
            else if (ParseConstant(ref p, out constant))
            {
                IExpressionItem item = new ExpressionConstant(constant, manager);
                items.Add(item);
            }
            else if (*p=='[')
            {
                //match brackets
                int nr = 1; //number of begin brackets found - 1
                char* c = p + 1;
                // Nested brackets are counted so '[a[b]]' names the channel 'a[b]': the count goes
                // 1, 2, 1, 0 and the loop stops at the last ']'.
                for (; *c!=0;c++)
                {
                    if (*c=='[')
                    {
                        nr++;
                        continue;
                    }
                    if (*c==']')
                    {
                        if(--nr == 0)
                            break;
                    }
                }

                if (*c != ']') //no matching closing bracket found
                    throw new RawExpressionException(p);

                //register + remove reference to channel
                string channelRef = new String(p + 1, 0, (int)(c-p-1));
                // Spaces inside the brackets are ignored, so '[ speed ]' refers to 'speed'; the
                // name must be non-empty and the manager must find it.
                channelRef = channelRef.Trim();
                if (channelRef == String.Empty)
                    throw new RawExpressionException(p);
                if (manager.SearchChannel(channelRef) == null) // unknown channel
                    throw new RawExpressionException(p);
                items.Add(new ExpressionChannelRef(channelRef, manager));
                p = c+1;
                
            }
            else if (*p == '-')
            {
                p = p + 1;
                // The operand parsed next is appended at the end, so index marks where it will
                // land before it is moved into the unary node.
                int index = items.Count;
                ParseArgument(ref p);
                // the negated argument becomes its own item, so a following operator cannot replace the unary minus
                ArrayList subitems = new ArrayList(1);
                subitems.Add(items[index]);
                items.RemoveAt(index);
                items.Add(new Expression(manager, subitems, FunctionTable.CreateFunction(FunctionTable.UnaryMinInfo)));
            }
            else 
            {
                // Function names are matched case-insensitively on this lower-cased copy; a name
                // only counts when '(' follows after optional whitespace, so a name that merely
                // starts a longer word falls through to later entries.
                string pLowerCaseEx = new String(p);
                pLowerCaseEx = pLowerCaseEx.ToLower();

                //special case mdb file function with arguments, start ( " ,
                foreach(FunctionInfo functionInfo in FunctionTable.TechnoFunctions)
                {
                    // These functions take quoted strings instead of expressions: one string, plus
                    // a second after a comma when MinArguments exceeds 1, as in name("a", "b").
                    if (pLowerCaseEx.StartsWith(functionInfo.LowerName))
                    {
                        char* tmpPtr = p + functionInfo.LowerName.Length;
                        if (*SkipWhiteSpace(ref tmpPtr) == '(')
                        {
                            p = tmpPtr+1;
                            string searchString = ParseStringArgument(ref p);
                            string variable = null;
                            if (functionInfo.MinArguments > 1)
                            {
                                if (*SkipWhiteSpace(ref p)!=',')
                                    throw new RawExpressionException(p);
                                p++;
                                variable = ParseStringArgument(ref p);
                            }

                            if (*SkipWhiteSpace(ref p) != ')') 
                                throw new RawExpressionException(p);
                            p = p + 1;

                            // p is now past ')'; variable stays null for the one-string form.
                            items.Add(new ExpressionTechnostringRef(searchString, variable, functionInfo.Name, manager));
                            return;
                        }
                    }
                }

                //special case time var function with no arguments, start t ;
                foreach (FunctionInfo functionInfo in FunctionTable.Functions)
                {
                    if (pLowerCaseEx.StartsWith(functionInfo.LowerName))
                    {
                        char* tmpPtr = p + functionInfo.LowerName.Length;
                        if (*SkipWhiteSpace(ref tmpPtr) == '(')
                        {
                            p = tmpPtr + 1;
                            // Zero-argument entries become leaf items at once, e.g. the Pi entry
                            // becomes the constant Math.PI; the ')' check below still applies to
                            // them.
                            if (functionInfo.MaxArguments == 0)
                            {
                                switch (functionInfo.type)
                                {
                                    case FunctionType.UnaryMin: break;
                                    case FunctionType.Pi: items.Add(new ExpressionConstant(Math.PI, manager)); break;
                                    case FunctionType.T: items.Add(new ExpressionTimeChannelRef(manager)); break;
                                    case FunctionType.True: items.Add(new ExpressionConstant(true, manager)); break;
                                    case FunctionType.False: items.Add(new ExpressionConstant(false, manager)); break;
                                }
                            }
                            else
                            {
                                //parse arguments between ( ) and separated by ','
                                ArrayList arguments = new ArrayList();
                                // Each argument is a full Expression, so it may contain operators
                                // and stops at ',' or ')'. With MinArguments 2 and MaxArguments 3,
                                // 'f(a,b)' breaks after b, while 'f(a)' throws because the comma
                                // is missing after the first argument.
                                for (int i = 1; i <= functionInfo.MaxArguments; i++)
                                {
                                    IExpressionItem item = new Expression(ref p, manager);
                                    arguments.Add(item);
                                    if (*SkipWhiteSpace(ref p) != ',')
                                    {
                                        if (i < functionInfo.MinArguments)      // less arguments are okay
                                            throw new RawExpressionException(p);
                                        else
                                            break;
                                    }
                                    p++;
                                }
                                // The call becomes its own node, so a following operator treats it
                                // as one operand.
                                items.Add(new Expression(manager, arguments, FunctionTable.CreateFunction(functionInfo, arguments)));
                            }

                            if (*SkipWhiteSpace(ref p) != ')') 
                                throw new RawExpressionException(p);
                            p = p + 1;

                            return;
                        }
                    }
                }
                
                // Try plugins.
                int nr_pluginfuncs = FunctionTable.PluginFunctions.Count;
                // Entry i of PluginFunctions pairs a plugin name key with that plugin's function
                // array; the first function whose name is followed by '(' is used.
                for (int i = 0; i < nr_pluginfuncs; i++)
                {
                    foreach (PluginFunctionInfo plugfunc in (PluginFunctionInfo[])FunctionTable.PluginFunctions.GetByIndex(i))
                    {
                        string funcname = plugfunc.Name.ToLower();
                        if (pLowerCaseEx.StartsWith(funcname))
                        {
                            char* temp = p + funcname.Length;
                            if (*SkipWhiteSpace(ref temp) == '(')
                            {
                                p = temp + 1;
                                ArrayList arguments = new ArrayList();
                                // With MaxArguments 0 no arguments are read, so only an empty '()'
                                // is accepted.
                                if (plugfunc.MaxArguments > 0)  //only parse arguments if needed
                                {
                                    //parse arguments between ( ) and separated by ','
                                    for (int i2 = 1; i2 <= plugfunc.MaxArguments; i2++)
                                    {
                                        IExpressionItem item = new Expression(ref p, manager);
                                        arguments.Add(item);
                                        if (*SkipWhiteSpace(ref p) != ',')
                                        {
                                            if (i2 < plugfunc.MinArguments)     // less arguments are okay
                                                throw new RawExpressionException(p);
                                            else
                                                break;
                                        }
                                        p++;
                                    }
                                }
                                string pluginname = (string)FunctionTable.PluginFunctions.GetKey(i);
                                // The plugin manager builds the function from the plugin key and
                                // the function name; Optimize never folds such nodes.
                                items.Add(new Expression(manager, arguments, FunctionTable.PluginManager.CreateFunction(pluginname, plugfunc.Name)));

                                if (*SkipWhiteSpace(ref p) != ')') 
                                    throw new RawExpressionException(p);
                                p = p + 1;

                                return;
                            }
                        }
                    }
                }

                throw new RawExpressionException(p);  //no argument recognized
            }
        }

        //recursive, parse until no more operators, or up to one of precedence iFloor or lower (left unread)
        protected unsafe int ParseOperation(ref char* p, int iPreviousOperator, int iFloor)
        {
            // On entry items ends with the two operands of iPreviousOperator; the returned
            // operator is the one still joining the last two items, with everything before already
            // grouped.
            if (*p ==0)
                return iPreviousOperator;
            int iOperator;
            iOperator = ParseOperator(ref p);
            if (iOperator < 0)
                return iPreviousOperator;
            // An operator at or below the floor belongs to an outer recursion level, so p is moved
            // back over its name for that level to read it again.
            if (FunctionTable.Operators[iOperator].Precedence <= iFloor)
            {
                p -= FunctionTable.Operators[iOperator].LowerName.Length;
                return iPreviousOperator;
            }
            //if current op has higher precedence (larger prec value) take previous operator
            //so 1+2*3  with * codes 1 2*3 to 1+6 and then finally 7
            if (FunctionTable.Operators[iOperator].Precedence > FunctionTable.Operators[iPreviousOperator].Precedence)
            {
                ParseArgument(ref p);
                //operators of still higher precedence take the new argument first, so 1<2+3*4 is 1<(2+(3*4))
                iOperator = ParseOperation(ref p, iOperator, FunctionTable.Operators[iOperator].Precedence);
                // After the recursion the last two items are the left operand of iOperator and the
                // grouped right side, e.g. 2 and 3 in 1+2*3.
                ArrayList subitems=new ArrayList(2);
                int index = items.Count - 2;
                subitems.Add(items[index]);
                subitems.Add(items[index + 1]);
                items.RemoveRange(index, 2);
                IExpressionFunction func = FunctionTable.CreateFunction(FunctionTable.Operators[iOperator]);
                items.Add(new Expression(manager, subitems, func));
                // Continues with the previous operator again, so in 1+2*3 any further operator is
                // now compared with '+'.
                return ParseOperation(ref p, iPreviousOperator, iFloor);
            }
            else
            {
                // Equal or lower precedence groups the pending pair first, which makes
                // equal-precedence operators left-associative: for operators a and b of equal
                // precedence, 1 a 2 b 3 becomes (1 a 2) b 3.
                ArrayList subitems=new ArrayList(2);
                int index = items.Count - 2;
                subitems.Add(items[index]);
                subitems.Add(items[index + 1]);
                items.RemoveRange(index, 2);

                IExpressionFunction func = FunctionTable.CreateFunction(FunctionTable.Operators[iPreviousOperator]);
                items.Add(new Expression(manager, subitems, func));
                ParseArgument(ref p);
                return ParseOperation(ref p, iOperator, iFloor);
            }
        }
        /// <summary>
        /// Returns the index into FunctionTable.Operators and moves p past the operator, or returns
        /// -1 with p after skipped whitespace. The first entry whose name starts the lower-cased
        /// rest wins, so an entry listed after a shorter entry that is its prefix can never match.
        /// </summary>
        protected unsafe int ParseOperator(ref char* p)
        {
            SkipWhiteSpace(ref p);
            if (*p == 0)
                return -1; //end of string, exit

            String lowerRest;
            lowerRest = new String(p);
            lowerRest = lowerRest.ToLower();

            for (int index=0; index < FunctionTable.Operators.Length; index++)
            {
                FunctionInfo info = FunctionTable.Operators[index];
                if (lowerRest.StartsWith(info.LowerName))
                {
                    p = p + info.LowerName.Length;
                    return index;
                }
            }
            return -1; //none found
        }
        /// <summary>
        /// Reads a double-quoted string with no escape handling: the text up to the next quote is
        /// returned and p moves past that closing quote; for '"abc", x' it returns abc with p at
        /// the comma.
        /// </summary>
        protected unsafe string ParseStringArgument(ref char* p)
        {
            if (*SkipWhiteSpace(ref p) != '"')
                throw new RawExpressionException(p);
            p++;
            string str = new string(p);
            int i = str.IndexOf('"');
            if (i < 0)
                throw new RawExpressionException(p);
            str = str.Substring(0, i);
            p += str.Length + 1;
            return str;
        }
        /// <summary>
        /// Writes results straight into the caller's inserter. The first call installs a
        /// DummyChannelData that only fixes Digital and xBase; a later GenerateRange without Clear
        /// would reach the dummy's AvailableTime, which throws.
        /// </summary>
        public override void CreateRange(TimeRange range, IChannelDataInserter inserter)
        {
            if (!bInitialized)
            {
                bInitialized = true;
                channelData = new DummyChannelData(xBase, Digital);
            }

            CalculateRange(range, inserter);
        }
        /// <summary>
        /// Returns an iterator over range from this node's own buffer, computing it on first use.
        /// It returns null when any input failed and keeps returning null until Clear, because
        /// bInitialized stays set while channelData is null.
        /// </summary>
        public override IChannelDataIterator GenerateRange(TimeRange range)
        {
            if (!bInitialized)
            {
                bInitialized = true;
                // Digital and xBase are read while channelData is still null, so both come from
                // the function and the items.
                if (channelData == null)
                {
                    if (Digital)
                        channelData = new DigitalDataBuffer(expression, xBase);
                    else
                        channelData = new AnalogDataBuffer(expression, xBase);
                }
                DataBuffer buffer = (DataBuffer)channelData;
                buffer.Initialize(range);
                CalculateRange(range, buffer.CreateInserter());
                // Only return an iterator when the range could be calculated.
                if (channelData != null)
                    return channelData.CreateIterator(range);
            }
            if (channelData != null)
            {
                bInitialized = true;
                IChannelDataIterator iter = null;
                TimeRange buffRange = channelData.AvailableTime;
                TimeRange re = range;
                re.Intersect(buffRange);
                // If the buffer does not cover all of range, the whole range is recomputed rather
                // than only the missing part.
                if (re != range)//not convered by buffer->regenerate
                {
                    TimeRange r2 = range;
                    DataBuffer buffer = (DataBuffer)channelData;
                    buffer.Initialize(r2);
                    CalculateRange(r2, buffer.CreateInserter());
                    // Only return an iterator when the range could be calculated.
                    if (channelData != null)
                        iter = channelData.CreateIterator(range);
                }
                else//just copy existing buffer
                {
                    iter = channelData.CreateIterator(range);
                }
                return iter;
            }
            return null;
        }
        /// <summary>
        /// Each item produces its own iterator for the same range, recursing through child
        /// Expressions first; the function then gets the iterators in item order.
        /// </summary>
        protected void CalculateRange(TimeRange range, IChannelDataInserter inserter)
        {
            // Retrieve inputs:
            IChannelDataIterator[] iters = new IChannelDataIterator[items.Count];
            for (int i = 0; i < items.Count; i++)
            {
                ExpressionItem item = (ExpressionItem)items[i];
                iters[i] = item.GenerateRange(range);
                if (iters[i] == null)   //if any retrieval fails, stop (further calcs are useless)
                {
                    // A null channelData makes this node's GenerateRange return null too, so the
                    // failure propagates to the parent.
                    channelData = null;
                    return;
                }
            }
            function.Evaluate(range, inserter, iters);
        }
        /// <summary>
        /// Resets the function state and every item recursively, so the next range request rebuilds
        /// the buffers of the whole tree.
        /// </summary>
        public override void Clear()
        {
            function.Reset();
            foreach (IExpressionItem item in items)
            {
                item.Clear();
            }
            channelData = null;
            bInitialized = false;
        }
        public override bool Digital
        {
            get 
            {
                // Before a buffer exists the function decides from the items; afterwards the
                // buffer's own flag is returned.
                if (channelData == null)
                    return function.IsDigital(items);
                else
                    return channelData.Digital;
            }
        }
        public override int xBase
        {
            get 
            { 
                if(channelData==null)
                    return function.GetXBase(items);
                else
                    return channelData.xBase;
            }
            // An unchanged value returns early; otherwise the value is pushed to every item and to
            // any existing buffer.
            set 
            {
                if (value == xBase)
                    return;
                foreach (IExpressionItem item in items)
                {
                    item.xBase = value;
                }
                if (channelData != null)
                    channelData.xBase = value;
            }
        }
        /// <summary>
        /// Every item is diagnosed even after one fails, so all children appear under the node; the
        /// function name is added as the last leaf and the icon shows whether all items passed.
        /// With Nodes null the subtree is built but not attached, and only the result is returned.
        /// </summary>
        public override bool Diagnose(TreeNodeCollection Nodes)
        {    
            TreeNode node = new TreeNode("");
            bool res = true;
            foreach (IExpressionItem item in items)
            {
                bool itemOK = item.Diagnose(node.Nodes);
                res = res && itemOK;
            }
            node.Nodes.Add(new TreeNode(function.Name, DiagnoseTreeImageList.Math, DiagnoseTreeImageList.Math));

            node.ImageIndex = res?DiagnoseTreeImageList.TimeExprOk:DiagnoseTreeImageList.TimeExprNok;
            node.SelectedImageIndex = node.ImageIndex;
            if (Nodes != null)
                Nodes.Add(node);
            return res;
        }
        /// <summary>
        /// Only the items are checked, recursively through their own Valid; an empty item list is
        /// valid.
        /// </summary>
        public override bool Valid
        {
            get
            {
                foreach (IExpressionItem item in items)
                {
                    if (!item.Valid)
                        return false;
                }
                return true;
            }
        }
    }

    /// <summary>
    /// Placeholder installed by CreateRange: it keeps xBase and Digital for the properties of
    /// Expression and throws on any attempt to read or write data.
    /// </summary>
    class DummyChannelData : IChannelData
    {
        int xbase;
        bool dig;

        public DummyChannelData(int xbase, bool dig)
        {
            this.xbase = xbase;
            this.dig = dig;
        }
        /// <summary>
        /// The Id is fixed and assignments to it are ignored.
        /// </summary>
        public string Id { get { return "Dummy"; } set { } }
        public int xBase { get { return xbase; } set { xbase = value; } }
        public bool Digital { get { return dig; } }
        public TimeRange AvailableTime { get { throw new InvalidOperationException("Not expected"); } }
        public IChannelDataIterator CreateIterator(TimeRange range) { throw new InvalidOperationException("Not expected"); }
        public IChannelDataInserter CreateInserter() { throw new InvalidOperationException("Not expected"); }
    }
}
