/*
 * Lists the states a tracked file can be in, from queued or downloading to ready.
 */
namespace QuameVio.ServerService {
    public enum FileStateEnum {
	    READY,
	    SAVING_LOCALLY,
	    DOWNLOADING,
	    QUEUED,
	    NOT_QUEUED,
	    UNVERIFIED_LOCAL,
	    PROCESSING
    } // FileStateEnum enum
} // QuameVio.ServerService namespace
