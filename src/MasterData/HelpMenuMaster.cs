/*
 * One help entry: a numbered category with its name, a title, a question and an answer.
 */
using System;

/// <summary>ヘルプメニューのマスターデータ</summary>
[Serializable]
public class HelpMenuMaster
{
	public int category_no;
	public string category_name;
	public string title;
	public string question;
	public string answer;
}
