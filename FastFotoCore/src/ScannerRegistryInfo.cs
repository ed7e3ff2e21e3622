/*
 * Holds a scanner's vendor, product and model ids and tests whether a registry entry string names
 * that device.
 */
namespace FastFotoCore
{
	public class ScannerRegistryInfo
	{
		private int _vendorId;
		private int _productId;
		private string _modelId;

		public ScannerRegistryInfo(int vendorId, int productId, string modelId)
		{
			_vendorId = vendorId;
			_productId = productId;
			_modelId = modelId;
		}

		public int vendorId { get { return _vendorId; } }
		public int productId { get { return _productId; } }
		public string modelId { get { return _modelId; } }

		public bool IsRegistryEntryMatching(string registryEntry)
		{
			// Ids become four-digit uppercase hex, so 1234 gives "VID_04D2"; Contains is
			// case-sensitive and both parts must appear.
			string vid = string.Format("VID_{0}", _vendorId.ToString("X4"));
			string pid = string.Format("PID_{0}", _productId.ToString("X4"));
			return registryEntry.Contains(pid) && registryEntry.Contains(vid);
		}
	}
}
