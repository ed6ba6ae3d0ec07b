/// <summary>
/// Creates one shared T on the first read of Instance and returns that same object on every later
/// read.
/// </summary>
public class Singleton<T> where T : new() {
	private static T instance;
	public static T Instance {
		get {
			if (Singleton<T>.instance == null) {
				Singleton<T>.instance = new T ();
			}
			return Singleton<T>.instance;
		}
	}
}
