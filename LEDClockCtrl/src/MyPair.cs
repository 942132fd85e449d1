namespace FenbeNor
{
    /// <summary>
    /// Two values held as public fields, so that a holder can change their members in place.
    /// </summary>
    public class MyPair<T1, T2>
    {
        public T1 First;
        public T2 Second;
    }
}
