using System;
using Elf2D.Maths;
using System.Security;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace Elf2D.Render
{
	/// <summary>
	/// Represents an hardware accelerated 2d Texture that can be loaded from file or be drawn directly.
	/// </summary>
	public sealed class Texture
	{
		#region P/Invoke Functions
		// Functional functions.
		[DllImport(Core.DllName, EntryPoint = "elfTexture_Load", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		private static extern bool LoadInternal([In] string id, [In] string fileName);
		
		[DllImport(Core.DllName, EntryPoint = "elfTexture_GetId", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		private static extern int GetId([In] string id);
		
		[DllImport(Core.DllName, EntryPoint = "elfTexture_Unload", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		private static extern void Unload(int id);
		
		[DllImport(Core.DllName, EntryPoint = "elfTexture_Bind", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		private static extern void Bind(int id, WrapMode wrapMode);
		
		[DllImport(Core.DllName, EntryPoint = "elfTexture_Create", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		private static extern bool CreateInternal([In] string id, uint width, uint height);
		
		[DllImport(Core.DllName, EntryPoint = "elfTexture_Update", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		private static extern void Update(int id, [In] uint[] data);
		
		// Attribute 'get' functions
		[DllImport(Core.DllName, EntryPoint = "elfTexture_GetSize", ExactSpelling = true), SuppressUnmanagedCodeSecurity]
		private static extern bool GetSize(int id, ref uint width, ref uint height);
		#endregion
		
		#region Members
		// Dictionary to hold the loaded textures.
		private static Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		/// <summary>
		/// id is the native handle from GetId. idName is both the dictionary key and the string
		/// given to the native side.
		/// </summary>
		private int id;
		private uint width;
		private uint height;
		private string idName;
		/// <summary>
		/// New textures bind with Clamp until WrapMode is set. Bind() reads this field on every
		/// call.
		/// </summary>
		private WrapMode wrapMode = WrapMode.Clamp;

		#region Accessors
		public int Id
		{
			get
			{
				return this.id;
			}
		}

		public uint Width
		{
			get
			{
				return this.width;
			}
		}

		public uint Height
		{
			get
			{
				return this.height;
			}
		}
		
		public WrapMode WrapMode
		{
			get { return this.wrapMode; }
			set { this.wrapMode = value; } // With 'set' accessor.
		}
		#endregion
		#endregion

		#region Intialisation

		/// <summary>
		/// Private constructor for texture resource loading.
		/// </summary>
		/// <param name="id">The unique Id of the texture to reference it (Use: Texture.Get() to get a reference).</param>
		/// <param name="fileName">The file name of the texture to load.</param>
		private Texture(string id, string fileName)
		{
			this.idName = id;
			// Call the P/Invoke function to attempt to load the texture from the file.
			if (!LoadInternal(id, fileName))
			{
				// This throws before the dictionary add, so a failed load leaves no entry and the
				// same id can be tried again.
				throw new FileLoadFailedException(fileName);
			}
			
			// Retrieve the texture's unique internal Id.
			this.id = GetId(id);
			// Width and height are read back from the native texture, not taken from the file or
			// the caller.
			GetSize(this.id, ref width, ref height);
			
			// Add the texture reference to the dictionary.
			Texture.textures.Add(id, this);
		}

		/// <summary>
		/// Private constructor for texture resource creation.
		/// </summary>
		/// <param name="id">The unique Id of the texture to reference it (Use: Texture.Get() to get a reference).</param>
		/// <param name="width">The width of the new texture in pixels.</param>
		/// <param name="height">The height of the new texture in pixels.</param>
		private Texture(string id, uint width, uint height)
		{
			this.idName = id;
			// Call the P/Invoke function to attempt to create the texture resource.
			if (!CreateInternal(id, width, height))
			{
				throw new CreateFailedException();
			}
			
			// Retrieve the texture's unique internal Id.
			this.id = GetId(id);
			// The stored size is what the native side reports after creation, and SetData checks
			// its data against that size.
			GetSize(this.id, ref this.width, ref this.height);
			
			// Add the texture reference to the dictionary.
			Texture.textures.Add(id, this);
		}
		#endregion

		#region Methods
		/// <summary>
		/// Binds this texture for the next render calls.
		/// </summary>
		public void Bind()
		{
			Bind(this.id, wrapMode);
		}
		
		/// <summary>
		/// Binds this texture for the next render calls using the given wrap mode.
		/// </summary>
		public void Bind(WrapMode wrapMode)
		{
			// The given mode applies to this bind only. The stored WrapMode is left unchanged.
			Bind(this.id, wrapMode);
		}

		/// <summary>
		/// Unbinds all textures and resumes render calls.
		/// </summary>
		public static void Unbind()
		{
			// -1 is the id that unbinds, and it is always paired with Clamp.
			Bind(-1);
		}

		/// <summary>
		/// Unloads the texture. You will need to recreate it in order to use again.
		/// </summary>
		/// <exception>Thrown when attempting to unload the texture.</exception>
		public void Unload()
		{
			// After this call the instance holds -1, and the id string is free for a new Load or
			// Create.
			Unload(this.id);
			this.id = -1;
			Texture.textures.Remove(this.idName);
		}
		
		/// <summary>
		/// Resets texture data.
		/// </summary>
		/// <exception>Thrown when uploading the texture data to the video memory.</exception>
		public void SetData(uint[] data)
		{
			// The array must hold four elements per pixel, so a 16 by 8 texture needs 512.
			if (data.Length != this.width * this.height * 4)
			{
				throw new ArgumentOutOfRangeException("Data size does not match texture data size.");
			}
			
			Update(this.id, data);
		}
		#endregion

		#region Static Methods
		/// <summary>
		/// Gets a reference to a texture resource already loaded.
		/// </summary>
		/// <param name="id">The Id of the texture (the same id that was given when used Texture.Load()).</param>
		/// <returns>The reference to the texture resource.</returns>
		public static Texture Get(string id)
		{
			// If the referenced texture exists within the dictionary then return it.
			if (Texture.textures.ContainsKey(id))
			{
				return Texture.textures[id];
			}
			
			// Otherwise return null.
			return null;
		}
		
		/// <summary>
		/// Creates an empty texture of desired resolution.
		/// </summary>
		/// <param name="id">The Id of the new texture.</param>
		/// <param name="width">The width of the texture in pixels.</param>
		/// <param name="height">The height of the texture in pixels.</param>
		/// <returns></returns>
		public static Texture Create(string id, uint width, uint height)
		{
			// If the referenced texture exists within the dictionary then return it.
			if (Texture.textures.ContainsKey(id))
			{
				// An existing id returns that texture unchanged, even if it has a different size
				// or was loaded from a file.
				return Texture.textures[id];
			}
			
			return new Texture(id, width, height);
		}
		
		/// <summary>
		/// Loads a texture from file of various format.
		/// </summary>
		/// <param name="id">Sets the texture Id which allows you to reference it in the future.</param>
		/// <param name="fileName">Specifies the file to load as a texture.</param>
		/// <exception cref="FileLoadFailedException">Thrown when the texture could not be loaded.</exception>
		public static Texture Load(string id, string fileName)
		{
			// If the referenced texture exists within the dictionary then return it.
			if (Texture.textures.ContainsKey(id))
			{
				// fileName is ignored when the id already exists, including when the existing
				// texture was made by Create.
				return Texture.textures[id];
			}
			
			return new Texture(id, fileName);
		}
		
		// Binds a texture or unbinds all textures if id is -1.
		private static void Bind(int id)
		{
			Bind(id, WrapMode.Clamp);
		}
		#endregion
	}
}
