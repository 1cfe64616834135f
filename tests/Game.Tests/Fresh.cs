// Each game run needs the fresh static state of a new program (services, singletons, the client's events),
// so a test that starts the game runs in its own load context with fresh copies of the game's assemblies.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;

namespace Game.Tests
{
	public static class Fresh
	{
		static readonly string[] sOwn = { "Game", "UnityEngine", "SmartFoxClientAPI", "LitJson", "Player", "GameServer", "Game.Tests" };

		/// <summary>In the test runner's context: runs the calling test method again in a new context and returns true
		/// (its failure is thrown here); inside that context returns false, so the test body runs.</summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool Run()
		{
			if (AssemblyLoadContext.GetLoadContext(typeof(Fresh).Assembly) != AssemblyLoadContext.Default) return false;
			MethodBase test = new StackFrame(1).GetMethod();
			string folder = Path.GetDirectoryName(typeof(Fresh).Assembly.Location);
			AssemblyLoadContext context = new Context(folder);
			Type type = context.LoadFromAssemblyPath(typeof(Fresh).Assembly.Location).GetType(test.DeclaringType.FullName);
			try { type.GetMethod(test.Name).Invoke(Activator.CreateInstance(type), null); }
			catch (TargetInvocationException e) { ExceptionDispatchInfoThrow(e.InnerException); }
			return true;
		}

		sealed class Context : AssemblyLoadContext
		{
			readonly string mFolder;
			public Context(string folder) { mFolder = folder; }
			protected override Assembly Load(AssemblyName name)
			{
				return Array.IndexOf(sOwn, name.Name) >= 0 ? LoadFromAssemblyPath(Path.Combine(mFolder, name.Name + ".dll")) : null;
			}
		}

		static void ExceptionDispatchInfoThrow(Exception e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e).Throw(); }
	}
}
