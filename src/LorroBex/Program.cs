namespace LorroBex
{
#if WINDOWS || XBOX
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		static void Main(string[] args)
		{
			using (cGame game = new cGame())
			{
				game.Run();
			}
		}
	}
#endif
}
