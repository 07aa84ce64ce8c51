/*
 * A Dictionary from long keys to int values that adds no members to its base class.
 */
using System.Collections.Generic;

namespace CreoApp.DApp.Creo.UI.Starter.Helper
{
  public class GTSelectedInfoHelper: Dictionary<long, int>
  {
	
  }
}
