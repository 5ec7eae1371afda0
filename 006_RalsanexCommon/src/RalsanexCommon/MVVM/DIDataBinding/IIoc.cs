namespace Ralsanex.Mvvm {
    /// <summary>
    /// Factory.Get logs whatever Get throws before passing it on.
    /// </summary>
    public interface IIoc {
        ///Returns an implementation for the given interface, or throws an exception.
        T Get<T>();

        // Returns a new instance of the given object every time it is called
        T CreateInstance<T>();
    }
}
