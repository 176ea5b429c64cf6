namespace JalvoRia.Ole.CompoundFile
{
    /// <summary>
    /// the node of the red-black tree
    /// </summary>
    /// <typeparam name="T">value type</typeparam>
    internal class Node<T>
    {
        internal Node<T> left;
        internal Node<T> right;
        internal ColorFlag color;
        internal T value;

        internal Node(T value, ColorFlag color)
        {
            this.value = value;
            this.color = color;
        }
    }

}
