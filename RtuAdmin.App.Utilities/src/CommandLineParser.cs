/*
 * Splits a command-line argument array into ordered option records. Each option is a dash plus one
 * letter, and the letter strings given to the constructor decide whether it takes zero, one, two
 * or three following arguments. Parsing runs once in the constructor, and each lookup method
 * returns the first record for a letter whose value has the requested type. A final non-option
 * argument is stored under NAME.
 */
using Zalnemex.Utilities;
using System;
using System.Collections.Generic;

namespace RtuAdmin.App.Utilities
{
	public class CommandLineParser
	{
		private const char PREFIX = '-';

		/// <summary>
		/// Key for a final non-option argument; it is a char so it shares the letter lookup with
		/// options.
		/// </summary>
		public static char NAME = '^';

		/// <summary>
		/// Stays null unless parsing stopped early; it then holds the first argument that fit no
		/// category, and the arguments after it are not read.
		/// </summary>
		public string BadToken;

		private readonly LinkedList<Pair> _tokens = new LinkedList<Pair>();

		private readonly string _pairedTokens = "";

		private readonly string _quadTokens = "";

		private readonly string _singularTokens = "";

		private readonly string _tripleTokens = "";

		public string Name
		{
			get
			{
				return this.Value(CommandLineParser.NAME);
			}
		}

		public int NumTokens
		{
			get
			{
				return this._tokens.Count;
			}
		}

		public CommandLineParser(string[] args, string paired, string singular)
		{
			this._pairedTokens = paired;
			this._singularTokens = singular;
			this.MakeTokens(args);
		}

		public CommandLineParser(string[] args, string quad, string triple, string paired, string singular)
		{
			this._quadTokens = quad;
			this._tripleTokens = triple;
			this._pairedTokens = paired;
			this._singularTokens = singular;
			this.MakeTokens(args);
		}

		public bool Has(char token)
		{
			foreach (Pair current in this._tokens)
			{
				if ((char)current.Src == token)
				{
					return true;
				}
			}
			return false;
		}

		public string Value(char token)
		{
			if (this.Has(token))
			{
				foreach (Pair current in this._tokens)
				{
					if ((char)current.Src == token)
					{
						if (current.Dest.GetType().Equals(typeof(string)))
						{
							return (string)current.Dest;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Only quad options store a string[], which holds the three arguments after the option.
		/// </summary>
		public string[] ValueArray(char token)
		{
			if (this.Has(token))
			{
				foreach (Pair current in this._tokens)
				{
					if ((char)current.Src == token)
					{
						if (current.Dest.GetType().Equals(typeof(string[])))
						{
							return (string[])current.Dest;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Only triple options store a Pair&lt;string, string&gt; of the two following arguments.
		/// </summary>
		public Pair<string, string> ValuePair(char token)
		{
			if (this.Has(token))
			{
				foreach (Pair current in this._tokens)
				{
					if ((char)current.Src == token)
					{
						if (current.Dest.GetType().Equals(typeof(Pair<string, string>)))
						{
							return (Pair<string, string>)current.Dest;
						}
					}
				}
			}
			return null;
		}

		protected bool IsPaired(string token)
		{
			return this.IsTok(token, this._pairedTokens);
		}

		protected bool IsQuad(string token)
		{
			return this.IsTok(token, this._quadTokens);
		}

		protected bool IsSingular(string token)
		{
			return this.IsTok(token, this._singularTokens);
		}

		protected bool IsTriple(string token)
		{
			return this.IsTok(token, this._tripleTokens);
		}

		protected void MakeTokens(string[] args)
		{
			int num = 0;
			while (num < args.Length && this.BadToken == null)
			{
				Pair pair = new Pair();
				pair.Src = args[num];
				// Categories are tried in this order, so a letter listed in several strings takes
				// the first match. An option without enough following arguments falls through to
				// the later checks.
				if (this.IsSingular(args[num]))
				{
					pair.Src = args[num][1];
					pair.Dest = null;
					num++;
				}
				else
				{
					if (this.IsPaired(args[num]) && num + 1 < args.Length)
					{
						pair.Src = args[num][1];
						pair.Dest = args[num + 1];
						num += 2;
					}
					else
					{
						if (this.IsTriple(args[num]) && num + 2 < args.Length)
						{
							pair.Src = args[num][1];
							pair.Dest = new Pair<string, string>(args[num + 1], args[num + 2]);
							num += 3;
						}
						else
						{
							if (this.IsQuad(args[num]) && num + 3 < args.Length)
							{
								pair.Src = args[num][1];
								pair.Dest = new string[]
								{
									args[num + 1],
									args[num + 2],
									args[num + 3]
								};
								num += 4;
							}
							else
							{
								// Example: args {"-v", "file.txt"} with v singular gives record v
								// with no value, then NAME = "file.txt". A non-option that is not
								// last becomes BadToken.
								if (num == args.Length - 1)
								{
									pair.Src = CommandLineParser.NAME;
									pair.Dest = args[num];
									num++;
								}
								else
								{
									this.BadToken = args[num];
								}
							}
						}
					}
				}
				if (this.BadToken == null)
				{
					this._tokens.AddLast(pair);
				}
			}
		}

		private bool IsTok(string token, string possibles)
		{
			// The token must be exactly two characters, so "-ab" or "--x" match no category.
			return token.Length == 2 && token[0] == '-' && possibles.IndexOf(token[1]) >= 0;
		}
	}
}
