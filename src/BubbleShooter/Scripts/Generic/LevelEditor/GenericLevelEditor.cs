/*
 * Ties the base level editor to a concrete level type T. It creates new T instances, saves and
 * loads T through LocalLevelLoader, and exposes the current data typed as T.
 */
namespace QuameVio.BubbleShooter.LevelEditor
{
	public class GenericLevelEditor<T> : LevelEditor where T : class, ILevelData, new()
	{
		/// <summary>
		/// This is evaluated on every access, so it always reflects the base editor's current data.
		/// </summary>
		protected T levelData => GetLevelData<T>();

		public virtual bool Load(T levelData)
		{
			return base.Load(levelData);
		}

		protected sealed override ILevelData InitializeLevelData()
		{
			return new T();
		}

		protected sealed override void SaveLevelDataToFile(string fileName)
		{
			T levelData = GetLevelData<T>();

			LocalLevelLoader.Save(fileName, levelData, levelDataDirectoryPath, true);
		}

		protected sealed override ILevelData LoadLevelDataFromFile(string fileNameWithoutExt, string resourcesLoadPath)
		{
			return LocalLevelLoader.LoadFromResources<T>(fileNameWithoutExt, resourcesLoadPath);
		}

		public sealed override bool Load(ILevelData levelData)
		{
			return base.Load(levelData);
		}
	}
}
