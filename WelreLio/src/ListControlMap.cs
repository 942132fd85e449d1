namespace FenbeNor
{
	/// <summary>
	/// A value and its display name, as an item of a data-bound list control.
	/// </summary>
	public class ListControlMap<T>
	{
		public ListControlMap(T value, string name)
		{
			Value = value;
			Name = name;
		}

		public T Value { get; private set; }
		public string Name { get; private set; }

		/// <summary>
		/// The member to use as the list control's ValueMember.
		/// </summary>
		public static string GetNameOfValueMethod()
		{
			return "Value";
		}

		/// <summary>
		/// The member to use as the list control's DisplayMember.
		/// </summary>
		public static string GetNameOfNameMethod()
		{
			return "Name";
		}
	}
}
