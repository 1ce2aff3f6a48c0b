/*
 * Builds the Trainings list from the TrainingSessions node of a parsed XML document, one Training
 * per child node. Trainings is null when that node is absent.
 */
using System.Collections.Generic;
using XControls.Xml;

public class TrainingModel
{

	public List<Training> Trainings;


	public TrainingModel()
	{
	}
	public void InitFromXML (XMLParser doc)
	{
		if (doc.MainNode["TrainingSessions"] != null)
		{
			Trainings = new List<Training>();
			foreach (XmlParserNode node in doc.MainNode["TrainingSessions"])
			{
				Training training = new Training();
				training.InitFromXML(node);
				Trainings.Add(training);
			}
		}
		else
		{
			Trainings = null;
		}
	}
}
