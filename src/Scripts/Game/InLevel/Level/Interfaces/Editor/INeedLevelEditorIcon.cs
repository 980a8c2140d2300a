/*
 * Declares a single read-only string iconKey, a member IPaintable also declares.
 */
namespace QuameVio.BubbleShooter.LevelEditor {
	public interface INeedLevelEditorIcon {
		string iconKey { get; }
	}
}
