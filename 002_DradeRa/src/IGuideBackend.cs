/*
 * Asynchronous read access to guides and their chapters. Listing returns only published guides
 * unless the caller passes another GuideStatusFilter.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

public interface IGuideBackend {
    Task<List<Guide>> GetAll(GuideStatusFilter statuses = GuideStatusFilter.PublishedOnly);
    Task<Guide> Get(string id);
    Task<List<Chapter>> LoadChapters(string guideId);
}
