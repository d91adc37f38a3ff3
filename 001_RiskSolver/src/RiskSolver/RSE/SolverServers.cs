/*
 * Wraps the engine's remote compute server objects. SolverServer carries one server's connection
 * settings and exposes its service description through SolverService. SolverServerCollection lists
 * the configured servers, tracks the default one, and adds, inserts, removes or clears entries.
 * The collection keeps SolverServer wrappers in a list indexed like the engine's list and resizes
 * that list to the engine's Count on each lookup. Every change to the list first disposes all
 * cached wrappers.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using System.Windows.Forms;

namespace RiskSolver.RSE
{
	internal class SolverServer : RSEObject
	{
		/// <summary>
		/// Values of Type. They are ints, as Type is, so they can be stored and switched on
		/// directly.
		/// </summary>
		internal static class SERVER_TYPE
		{
			internal const int SDK_SERVER = 0;
			internal const int RASON_CLOUD = 1;
			internal const int RASON_CONTAINER = 2;
		}

		private SolverService _service = null;

		internal SolverServer() :
			base(Global.ResourceLocator.CreateSolverServerObject())
		{
		}

		internal SolverServer(object comClass) : base(comClass)
		{
		}

		internal string Name
		{
			get
			{
				return (string)this.GetProperty("Name");
			}
			set
			{
				this.SetProperty("Name", value);
			}
		}

		internal string Address
		{
			get
			{
				return (string)this.GetProperty("Address");
			}
			set
			{
				this.SetProperty("Address", value);
			}
		}

		internal string UserId
		{
			get
			{
				return (string)this.GetProperty("UserId");
			}
			set
			{
				this.SetProperty("UserId", value);
			}
		}

		internal string Token
		{
			get
			{
				return (string)this.GetProperty("Token");
			}
			set
			{
				this.SetProperty("Token", value);
			}
		}

		internal int Port
		{
			get
			{
				return (int)this.GetProperty("Port");
			}
			set
			{
				this.SetProperty("Port", value);
			}
		}

		internal int Type
		{
			get
			{
				return (int)this.GetProperty("Type");
			}
			set
			{
				this.SetProperty("Type", value);
			}
		}

		internal int PollingInterval
		{
			get
			{
				return (int)this.GetProperty("PollingInterval");
			}
			set
			{
				this.SetProperty("PollingInterval", value);
			}
		}

		internal int PromptUser
		{
			get
			{
				return (int)this.GetProperty("PromptUser");
			}
			set
			{
				this.SetProperty("PromptUser", value);
			}
		}

		internal int Index
		{
			get
			{
				return (int)this.GetProperty("Index");
			}
		}

		internal string Certificate
		{
			get
			{
				return (string)this.GetProperty("Certificate");
			}
		}

		internal SolverService Service
		{
			get
			{
				// The service wrapper is fetched from the engine on first use and then reused for
				// the life of this server wrapper.
				if (_service == null)
				{
					_service = new SolverService(this.GetProperty("Service"));
				}
				return _service;
			}
		}

		internal void CertRegister(string strUID, string strPWD, string strName, int nDays)
		{
			this.Procedure("CertRegister", strUID, strPWD, strName, nDays);
		}

		internal void Ping()
		{
			this.Procedure("Ping");
		}
	}

	internal class SolverServerCollection : RSEObject
	{
		List<SolverServer> _Servers = new List<SolverServer>();

		internal SolverServerCollection(object comClass) : base(comClass)
		{
		}

		void Invalidate()
		{
			// Dispose is called on every cached wrapper, so any SolverServer obtained from the
			// indexer before Add, Insert, Clear, Remove or Dispose has been disposed.
			foreach (SolverServer s in _Servers)
			{
				if (s != null)
					s.Dispose();
			}
			_Servers.Clear();
		}

		internal int Count
		{
			get
			{
				return (int)this.GetProperty("Count");
			}
		}

		internal SolverServer this[object Index]
		{
			get
			{
				int num = Count;
				if (_Servers.Count != num)
				{
					// Trims from the end down to the engine's Count, disposing each dropped
					// wrapper, and then pads with nulls. A cache of 5 with Count 3 disposes slots
					// 4 and 3, and a cache of 2 with Count 4 gains two null slots.
					for (int j = _Servers.Count - 1; j >= num; j--)
					{
						if (_Servers[j] != null)
							_Servers[j].Dispose();
						_Servers.RemoveAt(j);
					}
					for (int count = _Servers.Count; count < num; count++)
						_Servers.Add(null);
				}
				if (Index is string)
				{
					// A string key always fetches the server again and stores it at the Index the
					// engine reports, re-attaching any wrapper already in that slot; that Index must
					// lie between 0 and Count minus one.
					SolverServer s = new SolverServer(this.GetProperty("Item", Index));
					int index = s.Index;

					if (_Servers[index] != null)
					{
						_Servers[index].Attach(s.Detach());
						return _Servers[index];
					}
					_Servers[index] = s;

					return s;
				}
				else
				{
					// Other keys are unboxed as int, so only an int position works here; the
					// wrapper is created on first use and reused afterwards.
					int i = (int)Index;
					if (_Servers[i] == null)
						_Servers[i] = new SolverServer(this.GetProperty("Item", Index));
					return _Servers[i];
				}
			}
		}

		internal int Add(SolverServer s)
		{
			Invalidate();
			// The engine receives the underlying object of s, not the wrapper.
			return (int)this.Function("Add", s.ComClass);
		}

		internal void Insert(int Index, SolverServer s)
		{
			Invalidate();
			this.Procedure("Insert", Index, s.ComClass);
		}

		internal void Clear()
		{
			Invalidate();
			this.Procedure("Clear");
		}

		internal void Remove(object Index)
		{
			Invalidate();
			this.Procedure("Remove", Index);
		}

		internal int Default
		{
			get
			{
				return (int)this.GetProperty("Default");
			}
			set
			{
				this.SetProperty("Default", value);
			}
		}

		public override void Dispose()
		{
			// Cached wrappers are disposed before the base Dispose runs.
			Invalidate();
			base.Dispose();
		}
	}
	internal class SolverService : RSEObject
	{
		internal SolverService(object comClass) : base(comClass)
		{
		}

		internal int Version
		{
			get
			{
				return (int)this.GetProperty("Version");
			}
		}

		internal string Name
		{
			get
			{
				return (string)this.GetProperty("Name");
			}
		}

		internal string Description
		{
			get
			{
				return (string)this.GetProperty("Description");
			}
		}

		internal string OS
		{
			get
			{
				return (string)this.GetProperty("OS");
			}
		}

		internal bool Certified
		{
			get
			{
				return (bool)this.GetProperty("Certified");
			}
		}
	}
}
