using Elf2D.Maths;
using System.Security;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace Elf2D.Audio
{
	/// <summary>
	/// Represents a sound effect that can be fired with a given volume and panning.
	/// </summary>
	public class Sound
	{
		#region P/Invoke Functions
		// Functional functions.
		[DllImport(Core.DllName, EntryPoint = "elfSoundEffect_Load", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		private static extern bool LoadInternal([In] string id, [In] string fileName);
		[DllImport(Core.DllName, EntryPoint = "elfSoundEffect_Unload", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		private static extern void Unload(int id);
		[DllImport(Core.DllName, EntryPoint = "elfSoundEffect_GetId", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		private static extern int GetId([In] string id);
		[DllImport(Core.DllName, EntryPoint = "elfSoundEffect_Fire", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		private static extern void Play(int id, float volume, float pan);
		#endregion

		#region Members
		// Dictionary to hold the loaded sounds.
		private static Dictionary<string, Sound> sounds = new Dictionary<string, Sound>();
		
		/// <summary>
		/// id is the native handle from GetId. idName is the dictionary key and the string the
		/// native load was given.
		/// </summary>
		private int id;
		private string idName;

		#region Accessors
		public int Id
		{
			get
			{
				return this.id;
			}
		}
		#endregion
		#endregion

		#region Functions
		/// <summary>
		/// Private constructor for sound loading.
		/// </summary>
		/// <param name="id">The unique Id of the sound to reference it (Use: Sound.Get() to get a reference).</param>
		/// <param name="fileName">The file name of the sound to load.</param>
		private Sound(string id, string fileName)
		{
			this.idName = id;
			// Call the P/Invoke function to attempt to load the sound from the file.
			if (!LoadInternal(id, fileName))
			{
				throw new FileLoadFailedException(fileName);
			}
			
			// Retrieve the sound's unique internal Id.
			this.id = GetId(id);
			
			// Add the sound reference to the dictionary.
			Sound.sounds.Add(id, this);
		}
		#endregion
		
		#region Methods
		/// <summary>
		/// Fires the sound effect to be played.
		/// </summary>
		/// <exception>Thrown when attempting to play the sound.</exception>
		public void Play()
		{
			Play(this.id, 1f, 0f);
		}

		/// <summary>
		/// Fires the sound effect to be played.
		/// </summary>
		/// <param name="volume">The volume of at which to play the sound.</param>
		/// <exception>Thrown when attempting to play the sound.</exception>
		public void Play(float volume)
		{
			Play(this.id, volume, 0f);
		}

		/// <summary>
		/// Fires the sound effect to be played.
		/// </summary>
		/// <param name="volume">The volume of at which to play the sound.</param>
		/// <param name="pan">The panning (LEFT and RIGHT channels).</param>
		/// <exception>Thrown when attempting to play the sound.</exception>
		public void Play(float volume, float pan)
		{
			Play(this.id, volume, pan);
		}

		/// <summary>
		/// Unloads the sound. You will need to reload it in order to use again.
		/// </summary>
		/// <exception>Thrown when attempting to unload the sound or the sound is not found.</exception>
		public void Unload()
		{
			// The dictionary entry acts as the loaded flag: the first Unload removes it, and any
			// further call on this instance throws.
			if (!sounds.ContainsKey(idName))
			{
				throw new ResourceNotExistsException();
			}

			Unload(this.id);
			// The instance keeps -1 from here on, and Play still passes that value to the native
			// side.
			this.id = -1;
			Sound.sounds.Remove(this.idName);
		}
		#endregion

		#region Static Methods
		/// <summary>
		/// Gets a reference to a sound resource already loaded.
		/// </summary>
		/// <param name="id">The Id of the sound (the same id that was given when used Sound.Load()).</param>
		/// <returns>The reference to the sound resource.</returns>
		public static Sound Get(string id)
		{
			// If the referenced sound exists within the dictionary then return it.
			if (Sound.sounds.ContainsKey(id))
			{
				return Sound.sounds[id];
			}
			
			// Otherwise return null.
			return null;
		}
		
		/// <summary>
		/// Loads a sound from file of various format.
		/// </summary>
		/// <param name="id">Sets the sound Id which allows you to reference it in the future.</param>
		/// <param name="fileName">Specifies the file to load as a sound.</param>
		/// <exception cref="FileLoadFailedException">Thrown when the sound could not be loaded.</exception>
		public static Sound Load(string id, string fileName)
		{
			// If the referenced sound exists within the dictionary then return it.
			Sound sound = Sound.Get(id);
			// An id that is already loaded returns the existing sound and ignores fileName, so
			// loading a different file under the same id has no effect.
			if (sound != null)
			{
				return sound;
			}
			
			// Only reached for a new id. The constructor adds the sound to the dictionary only
			// after the native load succeeds, so a failed load throws and leaves no entry.
			return new Sound(id, fileName);
		}
		#endregion
	}
}
