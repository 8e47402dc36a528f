/// <summary>
/// How many enemies of one type a level asks for; fewer appear when matching spawn points run out.
/// </summary>
public class EnemyCount
{
	public EnemyType EnemyType;

	public int Count;
}
