/*
 * Wraps the engine's typed buffer COM objects as thin late-bound accessors. Each indexer and Array
 * property reads or writes a named property (Item, Array, Range, Ranges, AsDouble) through the
 * RSEObject base, passing the index as a parameter. Classes ending in RO expose only getters.
 * Buffers of engine enums (IIS_Status, Integer_Type, Cone_Type, DistParam_Type) move data as int
 * across the COM boundary and cast it to or from the enum element by element. Nothing is cached,
 * so every access is a round trip to the COM object.
 */
using System;
using Microsoft.Win32;


namespace RiskSolver.RSE
{
	#region DoubleBuffer
	class DoubleBuffer : RSEObject
	{
		// ------------------- Construction ----------------------------
		internal DoubleBuffer(object comClass) : base(comClass) { }

		internal double this[int Index] 
		{ 
			// The returned object is unboxed directly to double, so the call throws
			// InvalidCastException if the COM side returns any other boxed type.
			get { return (double)this.GetProperty(strName:"Item", param1:Index); }
			set { this.SetProperty(strName:"Item", value:value, param1:Index); }
		}

		internal double[] Array
		{
			// The whole buffer comes back as a managed double array in one call, rather than one
			// COM call per element.
			get { return (double[])this.GetProperty(strName:"Array"); }
			set { this.SetProperty(strName:"Array", value:value); }
		}
		/// <summary>
		/// Range is passed through untyped in both directions; Ranges is read-only.
		/// </summary>
		internal object Range
		{
			get { return this.GetProperty(strName:"Range"); }
			set { this.SetProperty(strName:"Range", value:value); }
		}
		internal object Ranges
		{
			get { return this.GetProperty(strName:"Ranges"); }
		}
	}
	#endregion DoubleBuffer

	#region DoubleBufferRO
	/// <summary>
	/// Mirrors DoubleBuffer's getters with no write access.
	/// </summary>
	class DoubleBufferRO : RSEObject
	{
		// ------------------- Construction ----------------------------
		internal DoubleBufferRO(object comClass) : base(comClass) { }

		internal double this[int Index] 
		{ 
			get { return (double)this.GetProperty(strName:"Item", param1:Index); }
		}

		internal double[] Array
		{
			get { return (double[])this.GetProperty(strName:"Array"); }
		}
		internal object Range
		{
			get { return this.GetProperty(strName:"Range"); }
		}
		internal object Ranges
		{
			get { return this.GetProperty(strName:"Ranges"); }
		}
	}
	#endregion DoubleBufferRO


	#region VariantBuffer

	class VariantBuffer : RSEObject
	{
		/// <summary>
		/// The Value wrapper is created once with the buffer and reaches the same COM object
		/// through it, giving untyped element access.
		/// </summary>
		private VariantBufferValue	m_v;
		// ------------------- Construction ----------------------------
		internal VariantBuffer(object comClass) : base(comClass) {
			m_v = new VariantBufferValue(this);
		}

		internal double this[int Index] 
		{ 
			// The numeric indexer reads the AsDouble property but writes Item, so a value read
			// here comes from a different property than the one written.
			get { return (double)this.GetProperty(strName:"AsDouble", param1:Index); }
			set { this.SetProperty(strName:"Item", value:value, param1:Index); }
		}
		internal VariantBufferValue Value { get {return m_v;} }
		internal object Array
		{
			get { return this.GetProperty(strName:"Array"); }
			set { this.SetProperty(strName:"Array", value:value); }
		}
		internal class VariantBufferValue
		{
			internal VariantBufferValue(VariantBuffer p) {m_p = p;}
			/// <summary>
			/// Reads and writes Item without conversion, so callers receive whatever object the
			/// engine holds at that index.
			/// </summary>
			internal object this[int Index]
			{
				get { return m_p.GetProperty(strName:"Item", param1:Index); }
				set { m_p.SetProperty(strName:"Item", value:value, param1:Index); }
			}
			private VariantBuffer	m_p;
		}
	}
	#endregion VariantBuffer

	#region IIS_StatusBufferRO
	class IIS_StatusBufferRO : RSEObject
	{
		// ------------------- Construction ----------------------------
		internal IIS_StatusBufferRO(object comClass) : base(comClass) { }

		internal IIS_Status this[int Index] 
		{ 
			// The COM value is unboxed as int and then cast to the enum, so an int the enum does
			// not name still passes through unchanged.
			get { return (IIS_Status)(int)this.GetProperty(strName:"Item", param1:Index); }
		}

		internal IIS_Status[] Array
		{
			get 
			{
				int[] rgi = (int[])this.GetProperty(strName:"Array");
				IIS_Status[] rgiis = new IIS_Status[rgi.Length];
				// Converts element by element from the back; an empty array yields an empty enum
				// array.
				for (int i = rgi.Length-1; i>= 0; i--)
					rgiis[i] = (IIS_Status)rgi[i];
				return rgiis;
			}
		}
	}	
	#endregion IIS_StatusBufferRO

	#region IntegerTypeBuffer

	class IntegerTypeBuffer : RSEObject
	{
		// ------------------- Construction ----------------------------
		internal IntegerTypeBuffer(object comClass) : base(comClass) { }

		internal Integer_Type this[int Index] 
		{ 
			get { return (Integer_Type)(int)this.GetProperty(strName:"Item", param1:Index); }
			// Single elements are written as their underlying int.
			set { this.SetProperty(strName:"Item", value:(int)value, param1:Index); }
		}

		internal Integer_Type[] Array
		{
			get 
			{
				int[] rgi = (int[])this.GetProperty(strName:"Array");
				Integer_Type[] rgit = new Integer_Type[rgi.Length];
				for (int i = rgi.Length-1; i>= 0; i--)
					rgit[i] = (Integer_Type)rgi[i];
				return rgit;
			}
			set
			{
				// Writing a three-element enum array sends a three-element int array holding the
				// enums' underlying values.
				int[] rgit = new int[value.Length];
				for (int i = value.Length-1; i>= 0; i--)
					rgit[i] = (int)value[i];
				this.SetProperty(strName:"Array", value:rgit);
			}
		}
	}
	#endregion IntegerTypeBuffer

	#region IntegerBuffer

	class IntegerBuffer : RSEObject
	{
		// ------------------- Construction ----------------------------
		internal IntegerBuffer(object comClass) : base(comClass) { }

		internal int this[int Index] 
		{ 
			get { return (int)this.GetProperty(strName:"Item", param1:Index); }
			set { this.SetProperty(strName:"Item", value:value, param1:Index); }
		}

		internal int[] Array
		{
			get { return (int[])this.GetProperty(strName:"Array"); }
			set { this.SetProperty(strName:"Array", value:value); }
		}
	}
	#endregion IntegerBuffer

	#region IntegerBufferRO
	/// <summary>
	/// Same element access as IntegerBuffer, but with no setters.
	/// </summary>
	class IntegerBufferRO : RSEObject
	{
		// ------------------- Construction ----------------------------
		internal IntegerBufferRO(object comClass) : base(comClass) { }

		internal int this[int Index] 
		{ 
			get { return (int)this.GetProperty(strName:"Item", param1:Index); }
		}

		internal int[] Array
		{
			get { return (int[])this.GetProperty(strName:"Array"); }
		}

	}
	#endregion IntegerBufferRO

	#region ConeTypeBuffer

	class ConeTypeBuffer : RSEObject
	{
		// ------------------- Construction ----------------------------
		internal ConeTypeBuffer(object comClass) : base(comClass) { }

		internal Cone_Type this[int Index] 
		{ 
			get { return (Cone_Type)(int)this.GetProperty(strName:"Item", param1:Index); }
			set { this.SetProperty(strName:"Item", value:(int)value, param1:Index); }
		}

		internal Cone_Type[] Array
		{
			get 
			{
				int[] rgi = (int[])this.GetProperty(strName:"Array");
				Cone_Type[] rgct = new Cone_Type[rgi.Length];
				for (int i = rgi.Length-1; i>= 0; i--)
					rgct[i] = (Cone_Type)rgi[i];
				return rgct;
			}
			set
			{
				int[] rgi = new int[value.Length];
				for (int i = value.Length-1; i>= 0; i--)
					rgi[i] = (int)value[i];
				this.SetProperty(strName:"Array", value:rgi);
			}
		}
	}
	#endregion ConeTypeBuffer

	#region StringBufferRO
	class StringBufferRO : RSEObject
	{
		// ------------------- Construction ----------------------------
		internal StringBufferRO(object comClass) : base(comClass) { }

		internal string this[int Index] 
		{ 
			get { return (string)this.GetProperty(strName:"Item", param1:Index); }
		}

		internal string[] Array
		{
			// The array is cast directly, so it must arrive from COM as a string array.
			get { return (string[])this.GetProperty(strName:"Array"); }
		}
	}
	#endregion StringBufferRO

	#region DistParam_TypeBufferRO
	class DistParam_TypeBufferRO : RSEObject
	{
		// ------------------- Construction ----------------------------
		internal DistParam_TypeBufferRO(object comClass) : base(comClass) { }

		internal DistParam_Type this[int Index] 
		{ 
			get { return (DistParam_Type)(int)this.GetProperty(strName:"Item", param1:Index); }
		}

		internal DistParam_Type[] Array
		{
			get 
			{
				int[] rgi = (int[])this.GetProperty(strName:"Array");
				DistParam_Type[] rgpt = new DistParam_Type[rgi.Length];
				for (int i = rgi.Length-1; i>= 0; i--)
					rgpt[i] = (DistParam_Type)rgi[i];
				return rgpt;
			}
		}
	}	
	#endregion DistParam_TypeBufferRO

}
