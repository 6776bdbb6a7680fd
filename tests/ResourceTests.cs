/*
 * Checks how textures and sounds load by string id: a failed load throws and records the path in
 * Core.GetLastError, a repeated id returns the first object, and an unload removes the id. The
 * resource tables are shared by the process, so each test uses its own ids.
 */
using System;
using Elf2D;
using Elf2D.Audio;
using Elf2D.Render;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The error paths of the library's textures and sounds that the game's loading rests on.
	/// </summary>
	public class ResourceTests
	{
		[Fact]
		public void MissingFilesThrowAndTheLastErrorNamesThem()
		{
			Assert.Throws<FileLoadFailedException>(() => Texture.Load("missing texture", @"Data\Missing.tga"));
			Assert.Contains(@"Data\Missing.tga", Core.GetLastError());
			// The failed load leaves no texture under the id.
			Assert.Null(Texture.Get("missing texture"));

			Assert.Throws<FileLoadFailedException>(() => Sound.Load("missing sound", @"Data\Sounds\Missing.wav"));
			Assert.Contains(@"Data\Sounds\Missing.wav", Core.GetLastError());
		}

		[Fact]
		public void AnIdLoadsOnceAndUnloadsOnce()
		{
			Texture texture = Texture.Load("font twice", "Data/Fonts/Font.tga");
			Assert.Equal(416u, texture.Width);
			Assert.Equal(16u, texture.Height);
			// The second path is ignored, and the object loaded first comes back.
			Assert.Same(texture, Texture.Load("font twice", @"Data\Male.tga"));

			Sound sound = Sound.Load("sound twice", @"Data\Sounds\Message.wav");
			Assert.Same(sound, Sound.Load("sound twice", @"Data\Sounds\TakeBad.wav"));
			sound.Unload();
			Assert.Null(Sound.Get("sound twice"));
			// A second unload of the same sound throws.
			Assert.Throws<ResourceNotExistsException>(() => sound.Unload());
		}

		[Fact]
		public void TextureSetDataOfTheWrongSizeThrows()
		{
			Texture texture = Texture.Create("set data", 2, 2);
			// For this 2 by 2 texture, four values throw and sixteen are accepted.
			Assert.Throws<ArgumentOutOfRangeException>(() => texture.SetData(new uint[4]));
			texture.SetData(new uint[16]);
			texture.Unload();
			Assert.Null(Texture.Get("set data"));
		}
	}
}
