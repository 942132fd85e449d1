using System.IO;

namespace WelreLio
{
	/// <summary>
	/// Names the files of a series in one folder: prefix, number, "." and extension. The numbers
	/// rise through the series, and a number whose file exists is passed over.
	/// </summary>
	public class FileSeries
	{
		private readonly string _folder;
		private readonly string _prefix;
		private readonly string _extension;
		private int _number;

		public FileSeries(string folder, string prefix, string extension)
		{
			_folder = folder;
			_prefix = prefix;
			_extension = extension;
		}

		/// <summary>
		/// The full path of the next file of the series that does not exist yet.
		/// </summary>
		public string getNext()
		{
			string path;
			do
			{
				_number++;
				path = Path.Combine(_folder, _prefix + _number + "." + _extension);
			}
			while (File.Exists(path));
			return path;
		}
	}
}
