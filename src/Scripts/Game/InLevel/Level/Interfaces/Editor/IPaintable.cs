/*
 * Level-editor painting contract: click and hover enter, stay and exit handlers receive the
 * LevelEditor, and all but exit receive a GridPosition, beside hover, click-only and icon-key
 * properties.
 */
using UnityEngine;

namespace QuameVio.BubbleShooter.LevelEditor {
	public interface IPaintable {
		bool isHovering { get; }
		bool clickOnly { get; }
		string iconKey { get; }
		void OnClick(LevelEditor levelEditor, GridPosition gridPosition);
		void OnHoverEnter(LevelEditor levelEditor, GridPosition gridPosition);
		void OnHoverStay(LevelEditor levelEditor, GridPosition gridPosition);
		void OnHoverExit(LevelEditor levelEditor);
	}
}
