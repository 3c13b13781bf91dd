/*
 * Response carrying string values keyed by questionnaire ID, then by question; its test generator
 * sets nothing, leaving it null.
 */
using System;
using System.Collections.Generic;

namespace Obvatra.WebApiIntefacesApp.V2.Res
{
	public class ResCustomerQuestionnaires : NResponse
	{
		public Dictionary<Int64, Dictionary<string,string>> Questionnaire { get; set; }   // Questionnaire[questionnaireID][question]
        /// <summary>
        /// Testing proposes only
        /// </summary>
        public void GenerateTestContent()
        {
        }
    }
}
