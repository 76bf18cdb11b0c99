/*
 * Stand-in for the WIA scripting library (a scanner device, COM interop in the real one; plain
 * classes here). It has only what FennoTo calls. ShowAcquireImage "scans" by reading the sample
 * image whose path is the WiaSampleImage appSettings value of the program's .config (or the
 * WIA_SAMPLE_IMAGE environment variable); the image comes back as the file is, with the file's
 * own extension, whatever format was asked for. With no sample set it throws the COMException
 * with HResult 0x80210015 that WIA gives when no device is connected.
 */
using System;
using System.Configuration;
using System.IO;
using System.Runtime.InteropServices;

namespace WIA
{
	public enum WiaDeviceType { UnspecifiedDeviceType = 0 }

	public enum WiaImageIntent { ColorIntent = 1 }

	public enum WiaImageBias { MaximizeQuality = 131072 }

	public class CommonDialog
	{
		public ImageFile ShowAcquireImage(WiaDeviceType DeviceType, WiaImageIntent Intent, WiaImageBias Bias,
			string FormatID, bool AlwaysSelectDevice, bool UseCommonUI, bool CancelError)
		{
			var sample = ConfigurationManager.AppSettings["WiaSampleImage"];
			if (string.IsNullOrEmpty(sample))
				sample = Environment.GetEnvironmentVariable("WIA_SAMPLE_IMAGE");
			if (string.IsNullOrEmpty(sample))
				throw new COMException("No WIA device is connected.", unchecked((int)0x80210015));
			return new ImageFile(File.ReadAllBytes(sample), Path.GetExtension(sample).TrimStart('.'));
		}
	}

	public class ImageFile
	{
		private readonly byte[] _Data;

		internal ImageFile(byte[] data, string extension)
		{
			_Data = data;
			FileExtension = extension;
		}

		public string FileExtension { get; }

		public void SaveFile(string Filename)
		{
			File.WriteAllBytes(Filename, _Data);
		}
	}
}
