/*
 * Mutable record for one file: name, download URL, local path, current state, and int
 * last-modified stamps and long sizes kept separately for the server and client copies.
 */
namespace QuameVio.ServerService {
    public interface IFileInfo {
	    string			FileName			{ get; set; }
	    string			DownloadURL			{ get; set; }
	    string			LocalPath			{ get; set; }
	    FileStateEnum	FileState			{ get; set; }
	    int				LastModifiedOnServer{ get; set; }
	    int				LastModifiedOnClient{ get; set; }
	    long			FileSizeOnServer	{ get; set; }
	    long			FileSizeOnClient	{ get; set; }
    } // IFileInfo interface
} // QuameVio.ServerService namespace
