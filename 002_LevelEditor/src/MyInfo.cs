/// <summary>
/// Profile record with an id, first and last names, and a nested picture URL with a silhouette
/// flag.
/// </summary>
public class MyInfo {
	public string id;
	public string first_name;
	public string last_name;
	public Picture picture;

	public class Picture {
		public PictureInfo data;

		public class PictureInfo {
			public string url;
			public bool is_silhouette;

			public bool isSilhouette {
				get {
					return is_silhouette;
				}
			}
		}
	}
}
