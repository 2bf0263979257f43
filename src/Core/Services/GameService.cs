/*
 * Declares GameService in Core.Services as a class with no members.
 */
using UnityEngine;

namespace Core.Services
{
	public class GameService 
    {
	}
}
