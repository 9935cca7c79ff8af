public delegate T deRetMethod<T>();
