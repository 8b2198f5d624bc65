using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Neurotec;
using Neurotec.Biometrics;
using Neurotec.Collections.ObjectModel;
using Neurotec.ComponentModel;
using Neurotec.IO;
using Neurotec.Plugins;
using Neurotec.Reflection;
using Neurotec.Text;
using Xunit;

namespace Core.Tests
{
	// Core jobs C1-C16 through the Neurotec assembly down to libNCore.so.
	public class CoreTests
	{
		/// <summary>
		/// Returns a new bag holding one property; the caller owns it and must dispose it.
		/// </summary>
		private static NPropertyBag Bag(string name, object value)
		{
			var bag = new NPropertyBag();
			bag.SetProperty(name, value);
			return bag;
		}

		[Fact]
		public void C1_ObjectsKeepIdentityEqualityCloneAndFlags()
		{
			using (NPropertyBag bag = Bag("Width", 7))
			using (var clone = (NPropertyBag)bag.Clone())
			{
				Assert.NotSame(bag, clone);
				Assert.Equal(7, clone.GetProperty<int>("Width"));
				// A second wrapper over the same native handle must compare equal to the first and
				// hash the same; reference identity is not asserted.
				NPropertyBag again = NObject.FromHandle<NPropertyBag>(bag.SafeHandle.DangerousGetHandle());
				Assert.True(bag.Equals(again));
				Assert.Equal(bag.GetHashCode(), again.GetHashCode());
				bag.Flags = 0x10;
				Assert.Equal(0x10u, bag.Flags);
				Assert.Equal("NPropertyBag", bag.GetNativeType().Name);
			}
		}

		[Fact]
		public void C1_DisposedObjectThrows()
		{
			NPropertyBag bag = Bag("Width", 7);
			bag.Dispose();
			Assert.True(bag.IsDisposed);
			// Once disposed, property access must raise ObjectDisposedException rather than reach
			// the native object.
			Assert.Throws<ObjectDisposedException>(() => bag.GetProperty("Width"));
		}

		[Fact]
		public void C2_PropertiesByNameWithChangeEvents()
		{
			using (var bag = new NPropertyBag())
			{
				string changed = null;
				bag.PropertyChanged += (s, e) => changed = e.PropertyName;
				bag.SetProperty("Title", "b\u00e4g");
				bag.SetProperty("Ratio", 2.5);
				Assert.Equal("b\u00e4g", bag.GetProperty<string>("Title"));
				Assert.Equal(2.5, bag.GetProperty<double>("Ratio"));
				// The handler keeps only the last name raised, so after two sets it holds "Ratio".
				Assert.Equal("Ratio", changed);
				bag.ResetProperty("Ratio");
				// After a reset the name reads back as null, not as a default value.
				Assert.Null(bag.GetProperty("Ratio"));
			}
			using (var stream = new NMemoryStream())
			{
				// An unknown name on a memory stream is refused with some ArgumentException
				// subtype.
				Assert.ThrowsAny<ArgumentException>(() => stream.GetProperty("NoSuchProperty"));
			}
		}

		[Fact]
		public void C3_TypesReflectTheirChainAndModule()
		{
			NType type = NPropertyBag.NativeType;
			Assert.Equal("NPropertyBag", type.Name);
			Assert.True(type.IsSubclassOf(NObject.NativeType));
			Assert.Same(type, NType.GetType("NPropertyBag"));
			Assert.False(string.IsNullOrEmpty(type.Module.Title));
			Assert.True(NTypes.NAttributesNativeType.IsEnum);
			NMethodInfo setProperty = NObject.NativeType.GetDeclaredMethod("SetProperty");
			// Each parameter's own name is read through its native "Name" property.
			Assert.Equal(new[] { "name", "value" }, setProperty.Parameters.Select(p => p.GetProperty<string>("Name")));
			Assert.Contains(NObject.NativeType.DeclaredEvents, e => e.Name == "PropertyChanged");
			using (NPropertyBag bag = Bag("Width", 7))
			{
				setProperty.Invoke(bag, new object[] { "Width", 8 });
				Assert.Equal(8, bag.GetProperty<int>("Width"));
				Assert.Contains(NTypeDescriptor.GetMethods(bag), m => m.Name == "SetProperty" && m.Parameters.Count == 2);
				string changed = null;
				NTypeDescriptor.GetEvents(bag).Single(e => e.Name == "PropertyChanged").AddHandler(bag, (PropertyChangedEventHandler)((s, e) => changed = e.PropertyName));
				bag.SetProperty("Height", 2);
				Assert.Equal("Height", changed);
			}
			using (var subject = new NSubject())
			{
				// The native "Finger" part and subject.Fingers expose the same list, so both
				// handlers see every change.
				var fingers = (NCollection)NSubject.NativeType.GetDeclaredPart("Finger").GetObjectPart(subject);
				var finger = (NFinger)NFinger.NativeType.CreateInstance();
				var changed = new System.Collections.Generic.List<object>();
				var ownerChanged = new System.Collections.Generic.List<object>();
				// Removals carry OldItems and no NewItems, hence the fallback.
				fingers.CollectionChanged += (s, e) => changed.Add((e.NewItems ?? e.OldItems)[0]);
				subject.Fingers.CollectionChanged += (s, e) => ownerChanged.Add((e.NewItems ?? e.OldItems)[0]);
				subject.Fingers.Add(finger);
				fingers.RemoveAt(0);
				fingers.Add(finger);
				// Three changes (add through Fingers, remove and add through the part) each carry
				// the same finger, in the same order for both handlers.
				Assert.Equal(new object[] { finger, finger, finger }, changed);
				Assert.Equal(changed, ownerChanged);
				Assert.Equal(finger, subject.Fingers.Single());
				Assert.Single(fingers);
				// Only index 0 exists after the remove and re-add.
				Assert.ThrowsAny<ArgumentOutOfRangeException>(() => fingers[1]);
			}
		}

		[Fact]
		public void C4_TypeDescriptorSeesAndSetsNativeProperties()
		{
			using (NPropertyBag bag = Bag("Width", 3))
			{
				PropertyDescriptor width = TypeDescriptor.GetProperties(bag)["Width"];
				Assert.Equal(typeof(int), width.PropertyType);
				Assert.Equal(3, width.GetValue(bag));
				int changes = 0;
				width.AddValueChanged(bag, (s, e) => changes++);
				width.SetValue(bag, 9);
				bag.SetProperty("Width", 10);
				Assert.Equal(10, bag.GetProperty<int>("Width"));
				// The value-changed handler counts both the descriptor's SetValue and a direct
				// SetProperty, so 2.
				Assert.Equal(2, changes);
			}
		}

		[Fact]
		public void C5_ValuesBoxAndUnbox()
		{
			using (NValue value = NValue.FromObject(42))
			{
				Assert.Equal(42, NValue.ToObject(value));
			}
			using (NValue value = NValue.FromString("text"))
			{
				Assert.Equal("text", value.ToString());
			}
		}

		[Fact]
		public void C6_FailuresBecomeTypedExceptionsWithMessages()
		{
			using (var buffer = new NBuffer(4))
			{
				// Eight bytes do not fit a 4-byte buffer; the error must also carry a non-empty
				// message.
				var ex = Assert.ThrowsAny<ArgumentException>(() => buffer.CopyFrom(new byte[8], 0, 8, 0));
				Assert.False(string.IsNullOrEmpty(ex.Message));
			}
			// SetLastError returns the code it stored, and GetLast with that code gives back the
			// same exception type and message.
			Assert.Equal(-5, NResult.SetLastError(new NotImplementedException("managed failure")));
			var back = NError.GetLast(-5);
			Assert.IsAssignableFrom<NotImplementedException>(back);
			Assert.Contains("managed failure", back.Message);
		}

		[Fact]
		public void C5_StringsRoundTrip()
		{
			using (NPropertyBag bag = Bag("Name", "\u00c5sa \u4e2d\u6587"))
			{
				Assert.Equal("\u00c5sa \u4e2d\u6587", bag.GetProperty<string>("Name"));
				// An empty string comes back empty, not null.
				Assert.Equal("", Bag("Empty", "").GetProperty<string>("Empty"));
			}
		}

		[Fact]
		public void C7_BufferIsFilledAndRead()
		{
			using (var buffer = new NBuffer(new byte[] { 1, 2, 3, 4 }))
			{
				// Two source bytes from offset 0 go to offset 1: {1, 2, 3, 4} becomes {1, 9, 8,
				// 4}; the size stays 4.
				buffer.CopyFrom(new byte[] { 9, 8 }, 0, 2, 1);
				Assert.Equal(new byte[] { 1, 9, 8, 4 }, buffer.ToArray());
				Assert.Equal(4, buffer.Size);
			}
		}

		[Fact]
		public void C8_MemoryStreamIsWrittenAndRead()
		{
			using (var stream = new NMemoryStream())
			{
				stream.Write(new byte[] { 5, 6, 7 }, 0, 3);
				// Writing leaves the position at the end, so Read would return 0 without this
				// rewind.
				stream.Position = 0;
				var read = new byte[3];
				Assert.Equal(3, stream.Read(read, 0, 3));
				Assert.Equal(new byte[] { 5, 6, 7 }, read);
				// ToArray returns the whole content whatever the position.
				Assert.Equal(new byte[] { 5, 6, 7 }, stream.ToArray());
			}
		}

		[Fact]
		public void C8_FileStreamAndNFile()
		{
			string path = Path.Combine(Path.GetTempPath(), "core-tests-" + Guid.NewGuid() + ".bin");
			try
			{
				using (var buffer = new NBuffer(new byte[] { 1, 2, 3 }))
				{
					NFile.WriteAllBytes(path, buffer);
				}
				Assert.True(NFile.Exists(path));
				Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(path));
				Assert.Equal(new byte[] { 1, 2, 3 }, NFile.ReadAllBytes(path).ToArray());
			}
			finally
			{
				File.Delete(path);
			}
			// The file is gone after the finally block, so reading it must raise an IOException.
			Assert.ThrowsAny<IOException>(() => NFile.ReadAllBytes(path));
		}

		[Fact]
		public void C9_ObjectsAreSavedWithTheirSize()
		{
			using (NPropertyBag bag = Bag("Count", 3))
			using (NBuffer saved = bag.Save())
			using (var copy = new NPropertyBag())
			{
				// The saved buffer is exactly as long as GetSize reports.
				Assert.Equal(bag.GetSize(), saved.Size);
				NObject.CopyProperties(bag, copy);
				Assert.Equal(3, copy.GetProperty<int>("Count"));
				using (var stream = new NMemoryStream())
				{
					NObject.SaveMany(new[] { bag, copy }, stream);
					// SaveMany writes exactly GetSizeMany bytes for the same objects.
					Assert.Equal(NObject.GetSizeMany(new[] { bag, copy }), stream.ToArray().Length);
				}
			}
		}

		[Fact]
		public void C10_CollectionsReportTheirChanges()
		{
			using (var collection = (NCollection)NCollection.NativeType.CreateInstance())
			{
				var actions = new System.Collections.Generic.List<NotifyCollectionChangedAction>();
				collection.CollectionChanged += (s, e) => actions.Add(e.Action);
				collection.Add(1);
				collection.Add("two");
				collection.RemoveAt(0);
				Assert.Equal(new object[] { "two" }, collection.ToArray());
				Assert.Equal(new[] { NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Add, NotifyCollectionChangedAction.Remove }, actions.ToArray());
				// With one item left, index 5 is refused with an ArgumentException subtype.
				Assert.ThrowsAny<ArgumentException>(() => collection[5]);
			}
		}

		[Fact]
		public void C11_ValueStructsFormat()
		{
			Assert.Equal("2.1", new NVersion(2, 1).ToString());
			Assert.Equal("3/4", new NRational(3, 4).ToString());
			var range = new NVersionRange(new NVersion(1, 0), new NVersion(2, 0));
			Assert.True(range.Contains(new NVersion(1, 5)));
			// 2.1 lies past the upper bound 2.0; 1.5 lies inside.
			Assert.False(range.Contains(new NVersion(2, 1)));
		}

		[Fact]
		public void C12_PlatformFactsAndValidators()
		{
			// These tests expect to run on Linux only.
			Assert.Equal(NOSFamily.Linux, NTypes.OSFamilyCurrent);
			Assert.True(NIOTypes.IsSeekOriginValid(SeekOrigin.End));
			// 7 is not a member of SeekOrigin, whose values run from 0 to 2.
			Assert.False(NIOTypes.IsSeekOriginValid((SeekOrigin)7));
			Assert.Equal("NEncoding", NEncodingEx.NativeType.Name);
		}

		[Fact]
		public void C13_LibraryInfoIsRead()
		{
			NLibraryInfo info = NLibraryInfo.Retrieve(p =>
			{
				// The callback fills the native info block itself; the title is written in the
				// platform's character width.
				int charSize = Marshal.SystemDefaultCharSize;
				byte[] title = charSize == 1 ? System.Text.Encoding.ASCII.GetBytes("Core") : System.Text.Encoding.Unicode.GetBytes("Core");
				// The whole 784-byte block is zeroed first so every field the callback does not
				// write reads as zero.
				Marshal.Copy(new byte[784], 0, p, 784);
				Marshal.Copy(title, 0, p, title.Length);
				// The version is written 512 characters into the block, 1024 bytes when a
				// character is 2 bytes, and read back as Version.Major.
				Marshal.WriteInt32(p, (128 + 128 + 64 + 192) * charSize, 5);
				return 0;
			});
			Assert.Equal("Core", info.Title);
			Assert.Equal(5, info.Version.Major);
			// A negative result from the callback makes Retrieve throw.
			Assert.ThrowsAny<Exception>(() => NLibraryInfo.Retrieve(p => -5));
		}

		[Fact]
		public void C14_PluginManagerListsAndPlugsTheStandInModules()
		{
			NPluginManager manager = Neurotec.Devices.NDeviceManager.PluginManager;
			// Refresh before the lookup so the list reflects the plugin files present now.
			manager.Refresh();
			NPlugin plugin = manager.Plugins.Single(p => p.FileName == "libNdmVirtual.so");
			Assert.Equal("NdmVirtual", plugin.Module.PluginName);
			plugin.Unplug();
			Assert.Equal(NPluginState.Unplugged, plugin.State);
			plugin.Plug();
			Assert.Equal(NPluginState.Plugged, plugin.State);
			// libNMedia.so must not be listed among the device plugins.
			Assert.DoesNotContain(manager.Plugins, p => p.FileName == "libNMedia.so");
		}

		[Fact]
		public void C15_AsyncOperationsRunToTheirResult()
		{
			using (var engine = new Neurotec.Biometrics.NBiometricEngine())
			using (var subject = new Neurotec.Biometrics.NSubject())
			{
				NAsyncOperation init = engine.InitializeAsync();
				init.Wait();
				Assert.Equal(NAsyncStatus.Completed, init.Status);
				Assert.Null(init.Error);
				NAsyncOperation<Neurotec.Biometrics.NBiometricStatus> create = engine.CreateTemplateAsync(subject);
				// Result blocks until completion; an empty subject completes normally but with a
				// status other than Ok.
				Neurotec.Biometrics.NBiometricStatus status = create.Result;
				Assert.Equal(NAsyncStatus.Completed, create.Status);
				Assert.NotEqual(Neurotec.Biometrics.NBiometricStatus.Ok, status);
			}
		}

		[Fact]
		public void C16_TypedParametersRoundTrip()
		{
			using (var bag = new NPropertyBag())
			{
				NType type = bag.GetNativeType();
				// The value is stored under the pair (0, 7); reading the unset pair (0, 8) must
				// throw.
				type.SetParameter(bag, 0, 7, 42);
				Assert.Equal(42, type.GetParameter<int>(bag, 0, 7));
				Assert.ThrowsAny<ArgumentException>(() => type.GetParameter<int>(bag, 0, 8));
			}
		}
	}
}
