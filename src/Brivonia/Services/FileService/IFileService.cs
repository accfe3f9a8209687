/*
 * Loads text from files or resources, and saves resources to a given path or a temporary location.
 */
using System.Threading.Tasks;

namespace Brivonia.Services.FileService
{
	public interface IFileService
	{
		string LoadTextFromFile(string filename);

		string LoadTextFromResource(string filename);

		Task SaveResourceAsync(string filename, string path);

		/// <summary>
		/// Returns a string after the save completes.
		/// </summary>
		Task<string> SaveResourceToTempAsync(string filename);
	}	
}
