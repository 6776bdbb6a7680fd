/*
 * Defines the library's exception types, all derived from Elf2DException, and the static Core
 * class that wraps the native engine's configuration and system entry points. PreloadElf2DDll can
 * load the engine DLL by path before any other call into it. Each callback setter stores the
 * delegate in a static field and then hands it to native code, so the managed object stays
 * reachable while native code may invoke it. Window and log settings, Initialise, Run, Shutdown
 * and GetLastError are passed straight through.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;
using System.IO;

namespace Elf2D
{
    #region Exception Classes
    /// <summary>
    /// Common base for the exceptions below, so one handler can catch every engine failure; the
    /// parameterless form keeps the default Exception message.
    /// </summary>
    public class Elf2DException : Exception
    {
        public Elf2DException(string message) : base(message)
        {
        }

        public Elf2DException()
        {
        }
    }
    
    public sealed class FailedLoadingElf2DDll : Elf2DException
    {
        public FailedLoadingElf2DDll()
        {
        }
    }
    
    /// <summary>
    /// Thrown by the Sound and Texture load constructors when the native load returns false; the
    /// message is the fixed prefix plus the name, e.g. Failed to load file: a.png.
    /// </summary>
    public sealed class FileLoadFailedException : Elf2DException
    {
        public FileLoadFailedException(string fileName) : base("Failed to load file: " + fileName)
        {
        }
    }

    /// <summary>
    /// Thrown by the Texture create constructor when the native create call returns false; it
    /// carries no custom message.
    /// </summary>
    public sealed class CreateFailedException : Elf2DException
    {
        public CreateFailedException()
        {
        }
    }

    /// <summary>
    /// Thrown by Sound.Unload when the sound's id string is not in the loaded-sound dictionary, for
    /// example on a second Unload of the same instance.
    /// </summary>
    public sealed class ResourceNotExistsException : Elf2DException
    {
        public ResourceNotExistsException()
        {
        }
    }
    #endregion

    public static class Core
    {
        /// <summary>
        /// Module name used by every engine DllImport in these files, so changing it redirects all
        /// of them at once.
        /// </summary>
        public const string DllName = "Elf2D.dll";

        #region P/Invoke Functions
        /// <summary>
        /// With CharSet.Ansi and ExactSpelling left false, the runtime can bind this to the
        /// ANSI-suffixed Windows export; it returns a module handle, or IntPtr.Zero on failure,
        /// which PreloadElf2DDll checks.
        /// </summary>
        [DllImport("Kernel32.dll", EntryPoint = "LoadLibrary", CharSet = CharSet.Ansi)]
    	private static extern IntPtr LoadLibrary([In] string fileName);

        [DllImport(DllName, EntryPoint = "elfConfig_SetWindowParams", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        public static extern void ConfigSetWindowParams(int width, int height, bool windowed, [In] string title);

        [DllImport(DllName, EntryPoint = "elfConfig_SetUpdateCallback", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        private static extern void ConfigSetUpdateCallbackInternal(UpdateCallback function);

        [DllImport(DllName, EntryPoint = "elfConfig_SetRenderCallback", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        private static extern void ConfigSetRenderCallbackInternal(RenderCallback function);

        [DllImport(DllName, EntryPoint = "elfConfig_SetInitialiseCallback", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        private static extern void ConfigSetInitializeCallbackInternal(InitializeCallback function);

        [DllImport(DllName, EntryPoint = "elfConfig_SetShutdownCallback", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        private static extern void ConfigSetShutdownCallbackInternal(ShutdownCallback function);

        [DllImport(DllName, EntryPoint = "elfConfig_SetSystemLogMode", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        public static extern void ConfigSetSystemLogMode(LogMode logMode, [In] string fileName);

        [DllImport(DllName, EntryPoint = "elfSystem_Initialise", ExactSpelling = true), SuppressUnmanagedCodeSecurity]        
        public static extern bool Initialise();
        
        [DllImport(DllName, EntryPoint = "elfSystem_Run", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        public static extern void Run();
        
        [DllImport(DllName, EntryPoint = "elfSystem_Shutdown", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        public static extern void Shutdown();
        
        [DllImport(DllName, EntryPoint = "elfSystem_GetLastError", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
        public static extern string GetLastError();
		#endregion
		
		// Handles the precense of our Elf2D DLL.
        private static bool elf2DDllPreloaded = false;

        // These members hold keep delegate callback references at the managed level so they don't get ruthlessly garbage collected.
        private static UpdateCallback updateCallback;
        private static RenderCallback renderCallback;
        private static InitializeCallback initializeCallback;
        private static ShutdownCallback shutdownCallback;

        /// <summary>
        /// Returns early once a preload has succeeded. A failed LoadLibrary only writes the full
        /// path to the console and leaves the flag false, so no exception is raised and a later
        /// call tries again.
        /// </summary>
        public static void PreloadElf2DDll(string file)
        {            
        	if (elf2DDllPreloaded)
        	{
        		return;
        	}
        	
            if (LoadLibrary(file) == System.IntPtr.Zero)
            {
                Console.WriteLine("Preload failed on: " + Path.GetFullPath(file));
                return;
            }

            Console.WriteLine("Preloaded Elf2D DLL: " + Path.GetFullPath(file));

            // Register that we successfully preloaded the Elf2D DLL.
            elf2DDllPreloaded = true;
        }

        /// <summary>
        /// Assigning the field before registering keeps this delegate referenced after the call
        /// returns; a later call replaces both the field and the native registration.
        /// </summary>
        public static void ConfigSetUpdateCallback(UpdateCallback update)
        {
            updateCallback = update;

            // Register the callback.
            ConfigSetUpdateCallbackInternal(update);
        }

        /// <summary>
        /// Same store-then-register order as the update setter, here for the render callback.
        /// </summary>
        public static void ConfigSetRenderCallback(RenderCallback render)
        {
            renderCallback = render;

            // Register the callback.
            ConfigSetRenderCallbackInternal(render);
        }

        public static void ConfigSetInitializeCallback(InitializeCallback function)
        {
            initializeCallback = function;

            // Register the callback.
            ConfigSetInitializeCallbackInternal(function);
        }

        public static void ConfigSetShutdownCallback(ShutdownCallback function)
        {
            shutdownCallback = function;

            // Register the callback.
            ConfigSetShutdownCallbackInternal(function);
        }

        /// <summary>
        /// Forwards to the native setter with the fixed file name elf2d.log.txt.
        /// </summary>
        public static void ConfigSetSystemLogMode(LogMode logMode)
        {
            ConfigSetSystemLogMode(logMode, "elf2d.log.txt");
        }
    }
}
