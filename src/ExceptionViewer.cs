/*
 * Collects exception messages sent to Unity's log callback and shows them on screen. Awake
 * registers RegisterLogCallback, which keeps only Exception entries as message plus stack trace,
 * and OnGUI joins them into one text area.
 */
using UnityEngine;
using System.Collections.Generic;

public class ExceptionViewer : MonoBehaviour
{
		List<string> Errors = new List<string>();
 
		void Awake()
		{
			Application.RegisterLogCallback(new Application.LogCallback(RegisterLogCallback));
		}
	 
		public void RegisterLogCallback(string condition, string stackTrace, LogType type)
		{
			// Exception
			if (type == LogType.Exception)
			{
				Errors.Add(condition + stackTrace);
			}
		}

		
		public void OnGUI()
		{
			if( Errors.Count > 0 )
			{
				string str = string.Empty;

				foreach( var err in Errors )
				{
					str += err;
				}

				GUI.TextArea( new Rect( 0, 0, 450, 450 ), str );

				// The panel and this Clear button are drawn only while an exception is stored, so
				// clearing hides both.
				if ( GUI.Button(new Rect(0, 480, 80, 30), "Clear") )
				{
					Errors.Clear();
				}
			}
		}
}
