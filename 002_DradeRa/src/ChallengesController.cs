using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

// displays the list of achievements or daily missions
public class ChallengesController : MonoBehaviour
{
    // type of item to spawn
    [SerializeField] private GameObject _prefab;
    
    // spawn location
    [SerializeField] private Transform _content;

    // are we dealing with achievement object?
    [SerializeField] private bool _isAchievement = true;
    
    private void Start()
    {
        // achievements
        if (_isAchievement)
        {
            // Achievements are shown in stored order; daily missions are sorted first.
            Display(PlayerDB.achievements);
        }
        // daily missions
        else
        {
            // The returned task is not awaited, so any exception from loading is not seen here.
            CheckDailyMissionsTask();
        }
    }

    // instantiates a ChallengeItem for each of list items
    public void Display(List<ChallengeClass> list)
    {
        int last = list.Count;

        for (int i = 0; i < last; i++)
        {
            GameObject instance = Instantiate(_prefab, _content);
            instance.GetComponent<ChallengeItem>().Initialize(list[i]);
        }
    }

    // handle delay on resources loading from Firebase Database
    private async Task CheckDailyMissionsTask()
    {
        // calculate how many days has passed since last resource request
        int diff = (System.DateTimeOffset.Now - System.DateTimeOffset.FromUnixTimeSeconds(PlayerDB.userData.challengesDate)).Days;

        // trigger request update for resources if is needed
        if (DailyMission.currentDays < diff)
        {
            await PlayerDB.LoadDailyMissions();
        }

        // Get the list of items order by progress
        IEnumerable<ChallengeClass> query = PlayerDB.dailyMissions.OrderBy(x => x.Challenge.progress);

        List<ChallengeClass> orderList = new List<ChallengeClass>();

        // query is lazy; Count and each ElementAt run the sort again, so the loop sorts several
        // times.
        int count = query.Count();

        // move to the top of the list not clamim items
        for (int i = 0; i < count; i++)
        {
            ChallengeClass item = query.ElementAt(i);
            
            if (item.IsClaimedReward)
            {
                orderList.Add(item);
            }
            else
            {
                // Inserting at the front reverses the order, so unclaimed items come first sorted
                // by progress from high to low, and claimed ones follow from low to high.
                orderList.Insert(0, item);
            }
        }
        
        // display in order
        Display(orderList);
    }
}
