/*
 * Tests compile expression strings over a small in-memory channel store and read the evaluated
 * samples back from an output buffer. The Store resolves only the ids A and D, to eight-sample
 * buffers, and records every technostring request. Evaluate compiles, sets xBase, picks an analog
 * or digital output buffer by the item's Digital flag, fills it through CreateRange and iterates
 * it into rounded doubles. The cases compare these arrays, check error positions on
 * ExpressionException, and register a plug-in function in FunctionTable's static state, restoring
 * it afterwards.
 */
using System;
using System.Collections.Generic;
using qualelia.Expressions;
using qualelia.Expressions.Data;
using qualelia.Expressions.Functions;
using qualelia.Expressions.Plugin;
using Xunit;

namespace qualelia.Tests.Expressions
{
	/// <summary>
	/// Expressions compiled and evaluated through ExpressionManager the way the server's
	/// ExpressionChannel does it: Compile, set xBase, Initialize an output buffer for a range and
	/// CreateRange into its inserter. Inputs are 004's own data buffers.
	/// </summary>
	[Collection("FunctionTable")] // the plug-in test changes FunctionTable's static plug-in state
	public class ExpressionManagerTests
	{
		/// <summary>
		/// All buffers and the Range helper share this step, so sample index i sits at x = i * XB.
		/// </summary>
		const int XB = 10000; // 1 ms
		/// <summary>
		/// Input for channel A; [A] &gt;= 3 holds at indices 2 to 6.
		/// </summary>
		static readonly double[] A = { 1, 2, 3, 4, 5, 4, 3, 2 };
		/// <summary>
		/// Input for channel D, the same length as A. With A, only indices 2 and 5 satisfy [A]
		/// &gt;= 3 AND [D], which gives the 1s in the first Fact.
		/// </summary>
		static readonly bool[] D = { false, true, true, false, false, true, false, false };

		/// <summary>
		/// The channel store handed to ExpressionManager. Ids other than A and D give null, and the
		/// [Nope] error case expects that to fail at compile time.
		/// </summary>
		class Store : IChannelDataStore
		{
			/// <summary>
			/// Each SearchTechnostring call appends functionName:technostring.section here, so a
			/// test can check the lookup path.
			/// </summary>
			public readonly List<string> TechnoRequests = new List<string>();

			public IChannelData SearchChannel(string id)
			{
				if (id == "A")
					return Analog(A);
				if (id == "D")
				{
					// A fresh digital buffer is built for each lookup and initialised to the same
					// eight-sample range before the values are appended in order.
					DigitalDataBuffer b = new DigitalDataBuffer(id, XB);
					b.Initialize(Range(D.Length));
					foreach (bool v in D)
						b.Add(v);
					return b;
				}
				return null;
			}

			public IChannelData GetTimeChannel()
			{
				return null;
			}

			public IChannelData SearchTechnostring(string technostring, string section, string functionName)
			{
				TechnoRequests.Add(functionName + ":" + technostring + "." + section);
				// Only technostring Line resolves, to a constant 10 channel, so
				// Technostring("Line", "Speed") * 2 gives 20 at every sample; other names give
				// null.
				return technostring == "Line" ? Analog(new double[] { 10, 10, 10, 10, 10, 10, 10, 10 }) : null;
			}
		}

		/// <summary>
		/// Builds an analog input buffer whose range covers exactly values.Length samples and
		/// appends them in order.
		/// </summary>
		static AnalogDataBuffer Analog(double[] values)
		{
			AnalogDataBuffer b = new AnalogDataBuffer("in", XB);
			b.Initialize(Range(values.Length));
			foreach (double v in values)
				b.Add(v);
			return b;
		}

		static TimeRange Range(int samples)
		{
			// The range runs from 0 to samples * XB ticks, for example 0 to 80000 for 8 samples.
			// The long cast keeps the product out of int arithmetic.
			return new TimeRange(0, TimeSpan.FromTicks((long)samples * XB));
		}

		/// <summary>
		/// xBase is set right after Compile and before the output buffer is filled. The buffer kind
		/// follows item.Digital.
		/// </summary>
		static double[] Evaluate(ExpressionManager manager, string expression, out bool digital)
		{
			IExpressionItem item = manager.Compile(expression);
			item.xBase = XB;
			digital = item.Digital;
			TimeRange range = Range(A.Length);
			// Digital items get a DigitalDataBuffer, whose CurrentDouble the expected arrays hold
			// as 0 or 1.
			DataBuffer buffer = digital ? (DataBuffer)new DigitalDataBuffer(expression, XB) : new AnalogDataBuffer(expression, XB);
			buffer.Initialize(range);
			item.CreateRange(range, buffer.CreateInserter());
			List<double> result = new List<double>();
			IChannelDataIterator it = buffer.CreateIterator(range);
			// Reads from range.Begin until the buffer ends or x reaches range.End.
			for (it.GotoX(range.Begin); !it.IsEob() && it.CurrentX < range.End; it.Next())
				result.Add(Math.Round(it.CurrentDouble, 9));
			return result.ToArray();
		}

		static double[] Evaluate(string expression)
		{
			bool digital;
			return Evaluate(new ExpressionManager(new Store()), expression, out digital);
		}

		[Fact]
		public void CompilesOverNamedChannelsIntoAnalogAndDigitalBuffers()
		{
			ExpressionManager manager = new ExpressionManager(new Store());
			bool digital;
			// First sample: 1 * 2 + 1 = 3; fifth sample: 5 * 2 + 5 = 15.
			Assert.Equal(new double[] { 3, 6, 9, 12, 15, 12, 9, 6 }, Evaluate(manager, "[A] * 2 + [A]", out digital));
			Assert.False(digital);
			// The same manager compiles both an analog and a digital result.
			Assert.Equal(new double[] { 0, 0, 1, 0, 0, 1, 0, 0 }, Evaluate(manager, "[A] >= 3 AND [D]", out digital));
			Assert.True(digital);
		}

		/// <summary>
		/// Worked rows: at index 2 both [A] &gt;= 3 and D hold, so XOR gives 0. Mod(5, 3) + Max2(5,
		/// 4) = 2 + 5 = 7. Delay by 2 shows A[1] = 2 at index 3. Max - Min is the running range,
		/// reaching 5 - 1 = 4. GetIntBit(3, 1) is 1. With ordinary precedence, index 1 gives 2 &gt;
		/// 6 - 4, which is false. Sqrt(-1) replaces the sample at index 4, where A is 5.
		/// </summary>
		[Theory]
		[InlineData("([A] + 1) * 2 - [A] / 2", new double[] { 3.5, 5, 6.5, 8, 9.5, 8, 6.5, 5 })] // arithmetic
		[InlineData("If([A] >= 3 XOR [D], 1, 0)", new double[] { 0, 1, 0, 1, 1, 0, 1, 0 })]      // logic and comparison
		[InlineData("Mod([A], 3) + Max2([A], 4)", new double[] { 5, 6, 4, 5, 7, 5, 4, 6 })]       // math
		[InlineData("Sin([A] * Pi() / 2)", new double[] { 1, 0, -1, 0, 1, 0, -1, 0 })]             // trigonometry
		[InlineData("Max([A]) - Min([A])", new double[] { 0, 1, 2, 3, 4, 4, 4, 4 })]               // statistics
		[InlineData("Delay([A], 2)", new double[] { 1, 1, 1, 2, 3, 4, 5, 4 })]                     // dynamics and timing
		[InlineData("GetIntBit([A], 1)", new double[] { 0, 1, 1, 0, 0, 0, 1, 1 })]                 // bits
		[InlineData("TriggerLevel([A], 3, 1, 0)", new double[] { 0, 0, 0, 1, 1, 1, 0, 0 })]        // alarms and triggers
		[InlineData("-[A] + 1", new double[] { 0, -1, -2, -3, -4, -3, -2, -1 })]                   // slip: unary minus was lost
		[InlineData("Count([A], 2.5)", new double[] { 0, 0, 1, 1, 1, 1, 1, 2 })]                   // slip: threw IndexOutOfRange
		[InlineData("[A] > 6 - [A] * 2", new double[] { 0, 0, 1, 1, 1, 1, 1, 0 })]                 // slip: grouped as [A] > (6 - [A]) * 2
		[InlineData("MaxInTime(If([A] >= 5, Sqrt(-1), [A]), 0.002) - MinInTime(If([A] >= 5, Sqrt(-1), [A]), 0.002)", new double[] { 0, 0, 1, 1, 1, 1, 0, 0 })] // a missing sample starts an interval
		[InlineData("AvgInTime(If([A] >= 5, Sqrt(-1), [A]), 0.002)", new double[] { 1, 1, 1.5, 1.5, 3.5, 3.5, 4, 4 })]
		[InlineData("StddevInTime(If([A] >= 5, Sqrt(-1), [A]), 0.002)", new double[] { 0, 0, 0.707106781, 0.707106781, 0.707106781, 0.707106781, 0, 0 })]
		public void FunctionFamiliesEvaluate(string expression, double[] expected)
		{
			// Whole arrays are compared, so a wrong sample count fails as well as a wrong value.
			Assert.Equal(expected, Evaluate(expression));
		}

		[Fact]
		public void ALongerRangeRecalculatesTheSubexpressions()
		{
			// Compiled once and reused for two ranges, so the item evaluates the 8-sample range
			// after already having filled a 4-sample one.
			IExpressionItem item = new ExpressionManager(new Store()).Compile("([A] + 1) * 2");
			item.xBase = XB;
			AnalogDataBuffer buffer = new AnalogDataBuffer("out", XB);
			foreach (int samples in new[] { 4, 8 }) // the second range covers the first and more
			{
				// The same buffer is re-initialised for each range. The expected array holds all
				// eight (A + 1) * 2 values, for example 4 at index 0 and 12 at index 4.
				buffer.Initialize(Range(samples));
				item.CreateRange(Range(samples), buffer.CreateInserter());
			}
			List<double> result = new List<double>();
			// Iterates to the buffer's end with no x bound, so extra or repeated samples left by
			// the first pass would appear in the result.
			for (IChannelDataIterator it = buffer.CreateIterator(Range(A.Length)); !it.IsEob(); it.Next())
				result.Add(it.CurrentDouble);
			Assert.Equal(new double[] { 4, 6, 8, 10, 12, 10, 8, 6 }, result.ToArray());
		}

		[Fact]
		public void TechnostringLookUpGoesThroughTheStore()
		{
			Store store = new Store();
			bool digital;
			Assert.Equal(new double[] { 20, 20, 20, 20, 20, 20, 20, 20 }, Evaluate(new ExpressionManager(store), "Technostring(\"Line\", \"Speed\") * 2", out digital));
			// Exactly one request is expected, in the store's functionName:technostring.section
			// form.
			Assert.Equal(new[] { "Technostring:Line.Speed" }, store.TechnoRequests.ToArray());
		}

		/// <summary>
		/// Positions are zero-based character indexes. The '*' in "[A] + * 2" is at 6, the '[' in
		/// "1 + [Nope]" is at 4, and in "Pow([A])" 7 is the closing parenthesis.
		/// </summary>
		[Theory]
		[InlineData("[A] + * 2", 6)]  // syntax error at the '*'
		[InlineData("1 + [Nope]", 4)] // unknown channel at its '['
		[InlineData("Pow([A])", 7)]   // too few arguments
		public void ErrorsGiveExpressionExceptionWithPosition(string expression, int position)
		{
			ExpressionException e = Assert.Throws<ExpressionException>(() => new ExpressionManager(new Store()).Compile(expression));
			Assert.Equal(position, e.ErrorPos);
			Assert.Equal(expression, e.Expression);
		}

		/// <summary>
		/// One object acts as plug-in, function object and plug-in manager. It declares a single
		/// two-argument analog function, Scale, and returns itself as the function object.
		/// </summary>
		class ScalePlugin : IPlugin, IPluginFunction, IPluginManager
		{
			public string Name { get { return "TestPlugin"; } }

			public PluginFunctionInfo[] GetFunctions()
			{
				return new PluginFunctionInfo[] { new PluginFunctionInfo("Scale", 2, 2, ResultTypeEnum.Analog, "Scale(x, factor)", "x times factor") };
			}

			public IPluginFunction CreateFunctionObject(string functionName) { return this; }
			public void ClearAllFunctionObjects() { }
			public void Initialize(long xBegin, long xBase, double[] inputs) { }
			/// <summary>
			/// Returns the product of the two inputs, so Scale([A], 3) yields 3 * A.
			/// </summary>
			public double Calculate(long x, double[] inputs) { return inputs[0] * inputs[1]; }

			// the host side, as the server's PluginLoader does it for a licensed plug-in
			public IExpressionFunction CreateFunction(string pluginName, string functionName)
			{
				return new PluginExpressionFunction(GetFunctions()[0], CreateFunctionObject(functionName));
			}
		}

		[Fact]
		public void PluginFunctionsThroughFunctionTable()
		{
			ScalePlugin plugin = new ScalePlugin();
			// FunctionTable is static, so the previous manager is saved here. It is restored, and
			// the added PluginFunctions entry removed, in finally.
			IPluginManager saved = FunctionTable.PluginManager;
			// Both the function list under the plug-in's name and the manager are set before
			// evaluation.
			FunctionTable.PluginFunctions[plugin.Name] = plugin.GetFunctions();
			FunctionTable.PluginManager = plugin;
			try
			{
				Assert.Equal(new double[] { 3, 6, 9, 12, 15, 12, 9, 6 }, Evaluate("Scale([A], 3)"));
			}
			finally
			{
				FunctionTable.PluginManager = saved;
				FunctionTable.PluginFunctions.Remove(plugin.Name);
			}
		}
	}
}
