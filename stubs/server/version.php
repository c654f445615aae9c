{
  "description": "Stand-in for the version server's version.php: the published version, higher than src/version.json",
  "error": false,
  "result": [
    { "id": "2", "date": "2026-12-01T00:00:00Z", "version": "2.0" }
  ]
}
