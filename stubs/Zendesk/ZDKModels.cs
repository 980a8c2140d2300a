// Stand-in for the Z-Unity-SDK's help-centre and ticket records (global namespace), as ZDKUI reads them.
using System;
using System.Collections.Generic;

public class ZDKCategory
{
	public string id;
	public string name;
}

public class ZDKSection
{
	public string id;
	public string categoryId;
	public string name;
}

public class ZDKArticle
{
	public string sectionId;
	public string articleTitle;
	public string articleName;
	public string articleBody;
}

public class ZDKTicket
{
	public string id;
	public DateTime dateUpdated;
	public List<ZDKComment> comments = new List<ZDKComment>();
}

public class ZDKComment
{
	public string body;
	public long author_id;
}
