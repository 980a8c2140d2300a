/*
 * Mission flow contract: accept a mission by id, check progress and collected items, complete the
 * current mission, read item goals, and ask whether more missions remain.
 */
namespace QuameVio.Lannodex {
	public interface IMissionService {
		bool GetItemsWereJustCollected();
		bool missionIsInProgress { get; }
		bool HasMoreMissions();
		MissionInfo GetCurrentMissionInfo();
		bool GetAllItemsAreCollected();
		void CompleteCurrentMission();
		MissionInfo GetMissionJustEnding();
		void AcceptMission(string missionId);
		ItemGoal[] GetItemGoals(string missionId);
	}
}
