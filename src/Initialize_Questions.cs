/*
 * Loads quiz records from questions.txt in StreamingAssets into the static QuizDatas list and the
 * instance questions list. Awake starts LoadQusetions_Android, which splits the file on & and
 * parses pipe-separated fields per record. LoadQusetions reads the same fields line by line.
 * Get_QuizDatas picks 30 questions by treating the list as five consecutive blocks of 30.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Convert = System.Convert;

public class Initialize_Questions : MonoBehaviour
{
	public List<string> questions;
	/// <summary>
	/// Static and never cleared here, so each load appends to what earlier loads added.
	/// </summary>
	public static ArrayList QuizDatas = new ArrayList();
	void Awake(){
		StartCoroutine(LoadQusetions_Android());
	}
	public static ArrayList Get_QuizDatas(){
		ArrayList Quesitons_list = new ArrayList ();
		// For each slot i, one of five blocks is chosen: i = 3 with num = 2 reads index 63. The
		// indexes reach 4 * 30 + 29 = 149, so at least 150 records must be loaded.
		for (int i = 0; i < 30; i++) {
			int num = Random.Range(0, 5);
			Quesitons_list.Add (QuizDatas [num * 30 + i]);
		}
		return Quesitons_list;
	}
	public void LoadQusetions()
	{
		// Field order per record is id, text, genre, difficulty, four answers, type and
		// answerRatio. Convert.ToInt32 throws on a non-numeric id, difficulty, type or ratio.
		string path = Application.streamingAssetsPath + "//questions.txt";
		System.IO.FileInfo fileInfo = new System.IO.FileInfo(path);
		if(!fileInfo.Exists)
			return;
		System.IO.StreamReader sr = null;
		sr = System.IO.File.OpenText(path);
		string records;
		
		while((records = sr.ReadLine())!=null){
			// The first character of each line is dropped before the fields are split.
			string dates = records.Remove(0,1);
			QuizData dat =new QuizData();
			dat.id = Convert.ToInt32(dates.Split('|')[0]);
			dat.text = dates.Split('|')[1];
            Set_Genre(dat, records.Split('|')[2]);
			dat.difficulty = Convert.ToInt32(dates.Split('|')[3]);
			dat.answer[0] = dates.Split('|')[4];
			dat.answer[1] = dates.Split('|')[5];
			dat.answer[2] = dates.Split('|')[6];
			dat.answer[3] = dates.Split('|')[7];
			dat.type = Convert.ToInt32(dates.Split('|')[8]);
			dat.answerRatio = Convert.ToInt32(dates.Split('|')[9]);
			
			QuizDatas.Add(dat);
			questions.Add(dates);
		}
		sr.Close();
		sr.Dispose();

	}
	public IEnumerator LoadQusetions_Android()
	{
		string path = System.IO.Path.Combine(Application.streamingAssetsPath, "questions.txt");
		string result;
		if (path.Contains ("://")) {
			WWW loadTxt = new WWW (path); 
			yield return loadTxt;
			result = loadTxt.text;
		}
		else 
		{
			result = System.IO.File.ReadAllText(path);
		}
		// Text before the first & is skipped, so records start after each & and run to the next
		// one.
		string[] results = result.Split('&');
		for (int i = 1; i < results.Length; i++) {
			QuizData _CurrentQuizData = new QuizData ();
			_CurrentQuizData.id = Convert.ToInt32(results[i].Split('|')[0]);
			_CurrentQuizData.text = results[i].Split('|')[1];
            Set_Genre(_CurrentQuizData, results[i].Split('|')[2]);
			_CurrentQuizData.difficulty = Convert.ToInt32(results[i].Split('|')[3]);
			_CurrentQuizData.answer[0] = results[i].Split('|')[4];
			_CurrentQuizData.answer[1] = results[i].Split('|')[5];
			_CurrentQuizData.answer[2] = results[i].Split('|')[6];
			_CurrentQuizData.answer[3] = results[i].Split('|')[7];
			_CurrentQuizData.type = Convert.ToInt32(results[i].Split('|')[8]);
			_CurrentQuizData.answerRatio = Convert.ToInt32(results[i].Split('|')[9]);
			
			QuizDatas.Add(_CurrentQuizData);
			questions.Add (results[i]);
		}
	}
    /// <summary>
    /// Unmatched strings leave genre unchanged; the same object is returned after being changed in
    /// place.
    /// </summary>
    public QuizData Set_Genre(QuizData _QuizData, string str) 
    //NOTE:置き換えが少ないので暫定的にこの置き換え処理を行うインターフェースを覚えく。
    {
        if (str == "Geinou")
        {
            _QuizData.genre = QuizData.Genre.Geinou;
        }
        else if (str == "Anime")
        {
            _QuizData.genre = QuizData.Genre.Anime;
        }
        else if (str == "Bunkei")
        {
            _QuizData.genre = QuizData.Genre.Bunkei;
        }
        else if (str == "Rikei")
        {
            _QuizData.genre = QuizData.Genre.Rikei;
        }
        else if (str == "Seikatu")
        {
            _QuizData.genre = QuizData.Genre.Seikatu;
        }
        else if (str == "Sports")
        {
            _QuizData.genre = QuizData.Genre.Sports;
        }
        else if (str == "EventQuiz")
        {
            _QuizData.genre = QuizData.Genre.EventQuiz;
        }
        else if (str == "Max")
        {
            _QuizData.genre = QuizData.Genre.Max;
        }
        else if (str == "None")
        {
            _QuizData.genre = QuizData.Genre.None;
        }
       
        return _QuizData;
    }
}
